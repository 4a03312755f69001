// Stand-in for android.nfc.NdefRecord: one record of an NDEF message.
namespace Android.Nfc
{
    public sealed class NdefRecord
    {
        public const short TnfWellKnown = 1;

        /// <summary>
        /// No checks here; Android's constructor throws on malformed records.
        /// </summary>
        public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
        {
            Tnf = tnf;
            Type = type;
            Id = id;
            Payload = payload;
        }

        internal short Tnf { get; }
        internal byte[] Type { get; }
        internal byte[] Id { get; }
        internal byte[] Payload { get; }
    }
}
