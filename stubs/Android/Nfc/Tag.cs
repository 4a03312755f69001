// Stand-in for android.nfc.Tag: the tag device held to the phone. Its NDEF memory is the device's
// own; a tag without NDEF has none.
namespace Android.Nfc
{
    public sealed class Tag
    {
        public Tag(INdefMemory ndefMemory)
        {
            NdefMemory = ndefMemory;
        }

        internal INdefMemory NdefMemory { get; }
    }

    /// <summary>
    /// The NDEF memory of a tag device: what the phone reads, and where it writes an NDEF message.
    /// </summary>
    public interface INdefMemory
    {
        byte[] Read();

        void Write(byte[] ndefMessage);
    }
}
