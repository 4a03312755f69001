// Plain stand-ins for the tags held to the phone: the signed-URL temperature tag, its chip's NDEF
// memory and the firmware that answers the app's commands, with its byte layout written from the
// wire format; and a plain NDEF tag with no firmware.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;
using Android.Nfc;
using NdefMessage = NdefLibrary.Ndef.NdefMessage;
using NdefRecord = NdefLibrary.Ndef.NdefRecord;

namespace Phone
{
    /// <summary>
    /// A foreign tag: it keeps what is written.
    /// </summary>
    internal class PlainTag : INdefMemory
    {
        protected byte[] Memory { get; set; } = new NdefMessage { new NdefRecord() }.ToByteArray();

        public byte[] Read() => Memory;

        public virtual void Write(byte[] ndefMessage) => Memory = ndefMessage;
    }

    /// <summary>
    /// When the phone writes one "n/p" record whose payload is a message id and direction 0, the
    /// firmware replaces the NDEF message with its answer: the message id, direction 1, the body.
    /// </summary>
    internal sealed class SignedUrlTag : PlainTag
    {
        private const byte SetConfig = 0x78;
        private const byte GetConfig = 0x79;
        private const uint MsgOk = 0;
        private const uint UnknownCommand = 0x10007;
        private const uint InvalidCommandSize = 0x1000D;
        private const uint InvalidPrecondition = 0x1000F;
        private const int UrlSize = 174;
        private const int SetConfigSize = 1 + UrlSize + 3 + 16 + 1;

        private readonly byte[] _id = { 0x04, 0x5A, 0x13, 0x7C, 0x21, 0x9E, 0x80, 0x3B };
        private readonly double _temperatureCelsius = 21.5;

        private byte _urlLength;
        private byte[] _url = new byte[UrlSize];
        private sbyte _offsetTenths;
        private byte _resolution = 2;
        private byte _unit = (byte)'C';
        private byte[] _key = new byte[16];
        private bool _isLocked;
        private ushort _count;

        public void CountTap() => _count++;

        public override void Write(byte[] ndefMessage)
        {
            base.Write(ndefMessage);

            NdefMessage message;
            try
            {
                message = NdefMessage.FromByteArray(ndefMessage);
            }
            catch (ArgumentException)
            {
                return;
            }
            var payload = message.Count == 1 ? message[0].Payload : null;
            if (payload == null || payload.Length < 2 || payload[1] != 0
                || !(message[0].Type ?? new byte[0]).SequenceEqual(Encoding.ASCII.GetBytes("n/p")))
            {
                return;
            }

            byte msgId = payload[0];
            byte[] body = payload.Skip(2).ToArray();
            byte[] answer = msgId == GetConfig ? Configuration()
                : msgId == SetConfig ? Result(Configure(body))
                : Result(UnknownCommand);

            Memory = new NdefMessage
            {
                new NdefRecord
                {
                    TypeNameFormat = NdefRecord.TypeNameFormatType.Mime,
                    Type = Encoding.ASCII.GetBytes("n/p"),
                    Payload = new byte[] { msgId, 1 }.Concat(answer).ToArray()
                }
            }.ToByteArray();
        }

        /// <summary>
        /// len, url[174], offset, resolution, unit, lock, id[8], temperature, count; little-endian.
        /// </summary>
        private byte[] Configuration()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(_urlLength);
            writer.Write(_url);
            writer.Write(_offsetTenths);
            writer.Write(_resolution);
            writer.Write(_unit);
            writer.Write(_isLocked ? (byte)1 : (byte)0);
            writer.Write(_id);
            writer.Write((ushort)Math.Round((_temperatureCelsius + 40) * 10));
            writer.Write(_count);
            return stream.ToArray();
        }

        /// <summary>
        /// len, url[174], offset, resolution, unit, key[16], lock.
        /// </summary>
        private uint Configure(byte[] body)
        {
            if (body.Length != SetConfigSize) return InvalidCommandSize;
            if (_isLocked) return InvalidPrecondition;

            var reader = new BinaryReader(new MemoryStream(body));
            _urlLength = reader.ReadByte();
            _url = reader.ReadBytes(UrlSize);
            _offsetTenths = reader.ReadSByte();
            _resolution = reader.ReadByte();
            _unit = reader.ReadByte();
            _key = reader.ReadBytes(16);
            _isLocked = reader.ReadByte() != 0;
            return MsgOk;
        }

        private static byte[] Result(uint result)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(bytes, result);
            return bytes;
        }
    }
}
