/*
 * Tests the byte layout of config messages. CommandToNdef builds the outgoing get and set config
 * commands, and NdefToResponse parses replies into typed responses. Replies are built by two
 * helpers: ConfigReply makes a zero-filled payload with a header, and Reply wraps it in a single
 * NDEF record. Each test checks exact payload offsets or a mapped result, so any change to the
 * wire format shows up here.
 */
using System.Linq;
using System.Text;
using NdefLibrary.Ndef;
using SignedUrl.Messages;
using SignedUrl.Messages.Models;
using Xunit;
using static SignedUrl.Messages.Models.Protocol;

namespace SignedUrl.Tests
{
    public class MessageRulesTests
    {
        /// <summary>
        /// The defaults (MIME format, type "n/p") describe the record the tests treat as valid. The
        /// invalid cases override tnf or type.
        /// </summary>
        private static NdefMessage Reply(byte[] payload, NdefRecord.TypeNameFormatType tnf = NdefRecord.TypeNameFormatType.Mime, string type = "n/p")
        {
            return new NdefMessage { new NdefRecord { TypeNameFormat = tnf, Type = Encoding.UTF8.GetBytes(type), Payload = payload } };
        }

        /// <summary>
        /// With the default body of 191, the payload is 193 bytes. Direction 1 marks a reply, while
        /// the commands checked below carry 0x00.
        /// </summary>
        private static byte[] ConfigReply(byte direction = 1, int bodyLength = 191)
        {
            var payload = new byte[2 + bodyLength];
            payload[0] = 0x79;
            payload[1] = direction;
            return payload;
        }

        [Fact]
        public void GetConfigCommandIsOneNpRecordHoldingOnlyTheHeader()
        {
            var message = new CommandToNdef().GetConfigCommand();

            var record = Assert.Single(message);
            Assert.Equal(NdefRecord.TypeNameFormatType.Mime, record.TypeNameFormat);
            Assert.Equal("n/p", Encoding.UTF8.GetString(record.Type));
            Assert.Equal(new byte[] { 0x79, 0x00 }, record.Payload);
        }

        [Fact]
        public void SetConfigCommandPlacesEachFieldAfterTheHeader()
        {
            // The URL is padded with NULs to 174 bytes, the fixed width of the URL field, so every
            // later field sits at a fixed offset.
            var url = Encoding.UTF8.GetBytes("example.com".PadRight(174, '\0'));
            var message = new CommandToNdef().SetConfigCommand(new ConfigCommand
            {
                UrlLen = 11,
                Url = url,
                Offset = -25,
                Resolution = 7,
                Unit = EUnit.Fahrenheit,
                Key = new uint[] { 0x04030201, 0x08070605, 0x0C0B0A09, 0x100F0E0D },
                Lock = true
            });

            var payload = Assert.Single(message).Payload;
            // The 195 body bytes are 1 length byte, 174 URL bytes, 3 bytes for offset, resolution
            // and unit, 16 key bytes and 1 lock byte.
            Assert.Equal(2 + 195, payload.Length);
            Assert.Equal(new byte[] { 0x78, 0x00, 11 }, payload.Take(3));
            Assert.Equal(url, payload.Skip(3).Take(174));
            // Offset -25 is stored as its two's-complement byte, and the unit is stored as the
            // character 'F'.
            Assert.Equal(new byte[] { unchecked((byte)-25), 7, (byte)'F' }, payload.Skip(177).Take(3));
            // Each key word is expected little-endian, so 0x04030201 gives bytes 1,2,3,4, and the
            // four words give bytes 1 to 16.
            Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), payload.Skip(180).Take(16));
            Assert.Equal(1, payload[196]);
        }

        [Fact]
        public void GetConfigResponseReadsEachFieldOfTheReply()
        {
            var payload = ConfigReply();
            payload[2] = 3;
            Encoding.UTF8.GetBytes("a.b").CopyTo(payload, 3);
            // These offsets mirror the set command up to the lock byte at 180. An 8-byte id and
            // two 2-byte counters follow.
            payload[177] = unchecked((byte)-15);
            payload[178] = 5;
            payload[179] = (byte)'C';
            payload[180] = 1;
            new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }.CopyTo(payload, 181);
            payload[189] = 0x67; payload[190] = 0x02;
            payload[191] = 0x2A; payload[192] = 0x01;

            var response = new NdefToResponse().GetConfigResponse(Reply(payload));

            Assert.Equal(3, response.UrlLen);
            Assert.Equal("a.b", Encoding.UTF8.GetString(response.Url.Take(response.UrlLen).ToArray()));
            Assert.Equal(174, response.Url.Length);
            Assert.Equal(-15, response.Offset);
            Assert.Equal(5, response.Resolution);
            Assert.Equal(EUnit.Celsius, response.Unit);
            Assert.True(response.Lock);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, response.Id);
            // Read little-endian, 0x67,0x02 gives 0x267 and 0x2A,0x01 gives 0x12A.
            Assert.Equal(0x267, response.Temperature);
            Assert.Equal(0x12A, response.Count);
        }

        /// <summary>
        /// Each case differs from a valid reply in one way: direction, body one byte short or long,
        /// format, record type, or a bare first header byte.
        /// </summary>
        public static TheoryData<NdefMessage> NotAConfigReply => new TheoryData<NdefMessage>
        {
            Reply(ConfigReply(direction: 0)),
            Reply(ConfigReply(bodyLength: 190)),
            Reply(ConfigReply(bodyLength: 192)),
            Reply(ConfigReply(), NdefRecord.TypeNameFormatType.NfcRtd),
            Reply(ConfigReply(), type: "n/q"),
            Reply(new byte[] { 0x79 }),
        };

        [Theory]
        [MemberData(nameof(NotAConfigReply))]
        public void GetConfigResponseGivesNullForAnythingElse(NdefMessage message)
        {
            Assert.Null(new NdefToResponse().GetConfigResponse(message));
        }

        /// <summary>
        /// 0x12345 is not among the listed codes, and like 0x10007 it is expected to map to
        /// UnknownCommand.
        /// </summary>
        [Theory]
        [InlineData(0x00000u, EResult.Ok)]
        [InlineData(0x10007u, EResult.UnknownCommand)]
        [InlineData(0x1000Bu, EResult.NoResponse)]
        [InlineData(0x1000Du, EResult.InvalidCommandSize)]
        [InlineData(0x1000Eu, EResult.InvalidParameter)]
        [InlineData(0x1000Fu, EResult.InvalidPrecondition)]
        [InlineData(0x12345u, EResult.UnknownCommand)]
        public void GetResultOnlyResponseMapsEachResultCode(uint code, EResult expected)
        {
            // BitConverter writes the code in the machine's byte order after the 0x78, 0x01
            // header.
            var payload = new byte[] { 0x78, 0x01 }.Concat(System.BitConverter.GetBytes(code)).ToArray();

            var response = new NdefToResponse().GetResultOnlyResponse(Reply(payload), APP_MSG_ID_T.APP_MSG_ID_SETCONFIG);

            Assert.Equal(expected, response.Result);
        }
    }
}
