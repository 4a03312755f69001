/*
 * Device configuration as read back, filled by NdefToResponse from the get-config struct, plus the
 * Id, Temperature and Count values.
 */
namespace SignedUrl.Messages.Models
{
    public class ConfigResponse
    {
        public int UrlLen { get; set; }
        public byte[] Url { get; set; }
        public int Offset { get; set; }
        public int Resolution { get; set; }
        public EUnit Unit { get; set; }
        public bool Lock { get; set; }
        public byte[] Id { get; set; }
        public int Temperature { get; set; }
        public int Count { get; set; }
    }
}
