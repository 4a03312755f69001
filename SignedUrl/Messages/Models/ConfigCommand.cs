/*
 * Settings to write to the device. Key holds four 32-bit words, matching the command struct's key
 * array.
 */
namespace SignedUrl.Messages.Models
{
    public class ConfigCommand
    {
        public int UrlLen { get; set; }
        public byte[] Url { get; set; }
        public int Offset { get; set; }
        public int Resolution { get; set; }
        public EUnit Unit { get; set; }
        public uint[] Key { get; set; }
        public bool Lock { get; set; }
    }
}
