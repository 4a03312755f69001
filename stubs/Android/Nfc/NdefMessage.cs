// Stand-in for android.nfc.NdefMessage: NDEF bytes, made from records by stubs/NdefLibrary's codec.
using System.Linq;
using Library = NdefLibrary.Ndef;

namespace Android.Nfc
{
    public sealed class NdefMessage
    {
        private readonly byte[] _bytes;

        public NdefMessage(NdefRecord[] records)
        {
            var message = new Library.NdefMessage();
            message.AddRange(records.Select(r => new Library.NdefRecord
            {
                TypeNameFormat = (Library.NdefRecord.TypeNameFormatType)r.Tnf,
                Type = r.Type,
                Id = r.Id,
                Payload = r.Payload
            }));
            _bytes = message.ToByteArray();
        }

        /// <summary>
        /// Keeps the bytes unparsed; Android's byte[] constructor parses them and throws
        /// FormatException on bad data.
        /// </summary>
        internal NdefMessage(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] ToByteArray() => (byte[])_bytes.Clone();
    }
}
