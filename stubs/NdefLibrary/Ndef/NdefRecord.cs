// Stand-in for the NdefLibrary package's NdefRecord, which NuGet does not serve here: one NDEF
// record with the members this project uses.
namespace NdefLibrary.Ndef
{
    public class NdefRecord
    {
        /// <summary>
        /// The 3-bit type name format of the record header, with the values of the NDEF spec.
        /// </summary>
        public enum TypeNameFormatType : byte
        {
            Empty = 0,
            NfcRtd = 1,
            Mime = 2,
            Uri = 3,
            ExternalRtd = 4,
            Unknown = 5,
            Unchanged = 6,
            Reserved = 7
        }

        public TypeNameFormatType TypeNameFormat { get; set; }
        public byte[] Type { get; set; }
        public byte[] Id { get; set; }
        public byte[] Payload { get; set; }
    }
}
