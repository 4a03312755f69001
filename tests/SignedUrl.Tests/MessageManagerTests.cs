/*
 * Unit tests for MessageManager that use an in-memory INfcManager fake instead of the phone
 * launcher. EchoingNfc keeps the last message written and returns it unchanged for the first
 * EchoReads reads, the way a tag's memory looks before its firmware answers. After that it returns
 * Reply, or keeps echoing if Reply is null. The tests expect a result once the content differs
 * from the command, and null or false when the write fails or the content never changes.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using NdefLibrary.Ndef;
using SignedUrl.Interfaces;
using SignedUrl.Messages.Models;
using SignedUrl.Services;
using Xunit;

namespace SignedUrl.Tests
{
    public class MessageManagerTests
    {
        /// <summary>
        /// A tag that echoes what was written for the first reads, then holds the reply.
        /// </summary>
        private sealed class EchoingNfc : INfcManager
        {
            private NdefMessage _written;
            private int _reads;

            public bool WriteSucceeds { get; set; } = true;
            public int EchoReads { get; set; }
            public NdefMessage Reply { get; set; }

            /// <summary>
            /// Subscriptions are discarded and neither event is ever raised.
            /// </summary>
            public event EventHandler TagTappedEvent { add { } remove { } }
            public event EventHandler IosSessionEndedEvent { add { } remove { } }
            public void IosStartSession() { }
            public void IosEndSession() { }

            public Task<bool> WriteNdefAsync(NdefMessage ndefMessage)
            {
                _written = ndefMessage;
                return Task.FromResult(WriteSucceeds);
            }

            /// <summary>
            /// With EchoReads = 3, read calls 0, 1 and 2 return the written command and call 3
            /// returns Reply. The counter goes up on every call.
            /// </summary>
            public Task<NdefMessage> ReadNdefAsync() => Task.FromResult(_reads++ < EchoReads || Reply == null ? _written : Reply);
        }

        /// <summary>
        /// Builds a payload of msgId, the direction byte 1 and bodyLength zero bytes. 191 matches
        /// the tag's configuration layout: 1 + 174 + 1 + 1 + 1 + 1 + 8 + 2 + 2. 4 is the length of
        /// a uint result.
        /// </summary>
        private static NdefMessage Reply(byte msgId, int bodyLength)
        {
            var payload = new byte[2 + bodyLength];
            payload[0] = msgId;
            payload[1] = 1;
            return new NdefMessage { new NdefRecord { TypeNameFormat = NdefRecord.TypeNameFormatType.Mime, Type = Encoding.UTF8.GetBytes("n/p"), Payload = payload } };
        }

        /// <summary>
        /// The 174 URL bytes and 4 uints (16 key bytes) match the field sizes in the tag's
        /// configuration layout.
        /// </summary>
        private static ConfigCommand Command() => new ConfigCommand { Url = new byte[174], Key = new uint[4] };

        [Fact]
        public async Task RepliesCountOnlyOnceTheTagContentDiffersFromTheCommand()
        {
            // 0x79 is the get-config message id and 0x78 the set-config id, so each reply carries
            // the id of the command it answers.
            var nfc = new EchoingNfc { EchoReads = 3, Reply = Reply(0x79, 191) };
            Assert.NotNull(await new MessageManager(nfc).ReadConfigAsync());

            nfc = new EchoingNfc { EchoReads = 3, Reply = Reply(0x78, 4) };
            Assert.True(await new MessageManager(nfc).WriteConfigAsync(Command()));
        }

        [Fact]
        public async Task AFailedWriteOrATagThatNeverAnswersFails()
        {
            // The write fails, so the read gives null even though a valid reply is waiting.
            var manager = new MessageManager(new EchoingNfc { WriteSucceeds = false, Reply = Reply(0x79, 191) });
            Assert.Null(await manager.ReadConfigAsync());

            // With no Reply, every read returns the command unchanged, so both operations are
            // expected to give up.
            manager = new MessageManager(new EchoingNfc());
            Assert.Null(await manager.ReadConfigAsync());
            Assert.False(await manager.WriteConfigAsync(Command()));
        }
    }
}
