// Stand-in for android.nfc.tech.Ndef: a connection to the NDEF memory of the tag held to the phone.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Nfc.Tech
{
    public sealed class Ndef
    {
        private readonly INdefMemory _memory;

        private Ndef(INdefMemory memory)
        {
            _memory = memory;
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// The message on the tag, read on each get.
        /// </summary>
        public NdefMessage NdefMessage => new NdefMessage(Connected().Read());

        /// <summary>
        /// Null for a tag without NDEF.
        /// </summary>
        public static Ndef Get(Tag tag)
        {
            if (tag == null) throw new ArgumentNullException(nameof(tag));
            return tag.NdefMemory == null ? null : new Ndef(tag.NdefMemory);
        }

        public void Connect() => IsConnected = true;

        public void Close() => IsConnected = false;

        public Task WriteNdefMessageAsync(NdefMessage message)
        {
            Connected().Write(message.ToByteArray());
            return Task.CompletedTask;
        }

        private INdefMemory Connected() => IsConnected ? _memory : throw new IOException("Not connected");
    }
}
