/*
 * Wire format for configuration messages carried in NDEF MIME payloads. Each payload is a two-byte
 * header (message id, then direction) followed by a command or response struct. Every struct uses
 * Pack = 1, so fields lie back to back with no padding and marshalled sizes are fixed. The parser
 * relies on this when it checks payload lengths.
 */
using System.Runtime.InteropServices;

namespace SignedUrl.Messages.Models
{
    public class Protocol
    {
        /// <summary>
        /// Size of the url arrays in both config structs. They always marshal as 174 bytes,
        /// whatever len holds.
        /// </summary>
        public const int APP_MSG_MAX_LEN_URL = 174;

        #region messages
        public enum Direction : byte
        {
            Outgoing,
            Incoming
        }

        public enum APP_MSG_ID_T : byte
        {
            APP_MSG_ID_SETCONFIG = 0x78,
            APP_MSG_ID_GETCONFIG = 0x79
        }

        public enum MSG_ERR : uint
        {
            MSG_OK = 0,
            MSG_ERR_UNKNOWN_COMMAND = 0x10007,
            MSG_ERR_NO_RESPONSE = 0x1000B,
            MSG_ERR_INVALID_COMMAND_SIZE = 0x1000D,
            /// <summary>
            /// Members without a value continue from the one before: 0x1000E here and 0x1000F for
            /// the next.
            /// </summary>
            MSG_ERR_INVALID_PARAMETER,
            MSG_ERR_INVALID_PRECONDITION
           
        }

        #region headers
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MimePayloadHeader
        {
            public APP_MSG_ID_T msgId;
            public Direction direction;
        }
        #endregion
        #endregion

        #region message responses
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MSG_RESPONSE_RESULTONLY_T
        {
            public MSG_ERR result;
        }
        #endregion

        #region command and messages
        /// <summary>
        /// Marshals to 195 bytes: 1 + 174 + 1 + 1 + 1 + 16 (four uints) + 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct APP_MSG_CMD_SETCONFIG_T
        {
            public byte len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = APP_MSG_MAX_LEN_URL)]
            public byte[] url;
            public sbyte offset;
            public byte resolution;
            public byte unit;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] key;
            public byte _lock;
        }


        /// <summary>
        /// Marshals to 191 bytes, so a full get-config payload is 193 bytes with the header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct APP_MSG_RESPONSE_GETCONFIG_T
        {
            public byte len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = APP_MSG_MAX_LEN_URL)]
            public byte[] url;
            public sbyte offset;
            public byte resolution;
            public byte unit;
            public byte _lock;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] id;
            public ushort temperature;
            public ushort count;
        }
        #endregion
    }
}
