// Stand-in for the NdefLibrary package's NdefMessage, which NuGet does not serve here: a list of
// records that writes and reads the NDEF message format.
using System;
using System.Collections.Generic;
using System.IO;

namespace NdefLibrary.Ndef
{
    public class NdefMessage : List<NdefRecord>
    {
        private const byte MessageBegin = 0x80;
        private const byte MessageEnd = 0x40;
        private const byte ChunkFlag = 0x20;
        private const byte ShortRecord = 0x10;
        private const byte IdLengthPresent = 0x08;

        public byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            for (int i = 0; i < Count; i++)
            {
                var record = this[i];
                var type = record.Type ?? new byte[0];
                var id = record.Id ?? new byte[0];
                var payload = record.Payload ?? new byte[0];

                byte header = (byte)((byte)record.TypeNameFormat & 0x07);
                if (i == 0) header |= MessageBegin;
                if (i == Count - 1) header |= MessageEnd;
                if (payload.Length < 256) header |= ShortRecord;
                if (id.Length > 0) header |= IdLengthPresent;

                stream.WriteByte(header);
                stream.WriteByte((byte)type.Length);
                if (payload.Length < 256)
                {
                    stream.WriteByte((byte)payload.Length);
                }
                else
                {
                    stream.WriteByte((byte)(payload.Length >> 24));
                    stream.WriteByte((byte)(payload.Length >> 16));
                    stream.WriteByte((byte)(payload.Length >> 8));
                    stream.WriteByte((byte)payload.Length);
                }
                if (id.Length > 0) stream.WriteByte((byte)id.Length);
                stream.Write(type, 0, type.Length);
                stream.Write(id, 0, id.Length);
                stream.Write(payload, 0, payload.Length);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Throws ArgumentException when the bytes are not one complete NDEF message.
        /// </summary>
        public static NdefMessage FromByteArray(byte[] bytes)
        {
            var message = new NdefMessage();
            int position = 0;

            byte Next()
            {
                if (position >= bytes.Length) throw new ArgumentException("NDEF message is truncated");
                return bytes[position++];
            }

            byte[] Take(int length)
            {
                if (length < 0 || length > bytes.Length - position) throw new ArgumentException("NDEF message is truncated");
                var part = new byte[length];
                Array.Copy(bytes, position, part, 0, length);
                position += length;
                return part;
            }

            while (true)
            {
                byte header = Next();
                bool isFirst = message.Count == 0;
                if (((header & MessageBegin) != 0) != isFirst || (header & ChunkFlag) != 0)
                {
                    throw new ArgumentException("Not an NDEF message");
                }

                int typeLength = Next();
                int payloadLength = (header & ShortRecord) != 0
                    ? Next()
                    : (Next() << 24) | (Next() << 16) | (Next() << 8) | Next();
                int idLength = (header & IdLengthPresent) != 0 ? Next() : 0;

                message.Add(new NdefRecord
                {
                    TypeNameFormat = (NdefRecord.TypeNameFormatType)(header & 0x07),
                    Type = Take(typeLength),
                    Id = Take(idLength),
                    Payload = Take(payloadLength)
                });

                if ((header & MessageEnd) != 0) break;
            }

            if (position != bytes.Length) throw new ArgumentException("Bytes follow the NDEF message end");
            return message;
        }
    }
}
