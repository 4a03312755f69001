/*
 * Parses NDEF messages read from the device into response models. Both methods check for a single
 * MIME record of type "n/p" whose header is incoming and carries the expected message id. They
 * then strip the two-byte header and marshal the rest into a protocol struct through
 * Utils.Deserialize. Any failed check gives null, and so does any exception, because each method
 * catches everything and returns null.
 */
using NdefLibrary.Ndef;
using SignedUrl.Messages.Models;
using static SignedUrl.Messages.Models.Protocol;
using SignedUrl.Helpers;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SignedUrl.Messages
{
    public class NdefToResponse
    {
        public ConfigResponse GetConfigResponse(NdefMessage ndefMessage)
        {
            try
            {
                ConfigResponse ndefResponse = null;

                // The header is read before the checks run. An empty message, or a payload under
                // two bytes, throws here when the null result is unboxed, and the catch turns that
                // into null.
                MimePayloadHeader mimePayloadHeader = (MimePayloadHeader)Utils.Deserialize(ndefMessage[0].Payload, typeof(MimePayloadHeader));

                // The payload must be exactly 2 + 191 = 193 bytes, so a longer or shorter
                // get-config reply is rejected.
                if (ndefMessage.Count == 1
                    && ndefMessage[0].TypeNameFormat == NdefRecord.TypeNameFormatType.Mime
                    && ndefMessage[0].Type.SequenceEqual(Encoding.UTF8.GetBytes("n/p"))
                    && mimePayloadHeader.msgId == APP_MSG_ID_T.APP_MSG_ID_GETCONFIG
                    && mimePayloadHeader.direction == Direction.Incoming
                    && ndefMessage[0].Payload.Length == Marshal.SizeOf(typeof(APP_MSG_RESPONSE_GETCONFIG_T)) + Marshal.SizeOf(typeof(MimePayloadHeader)))
                {
                    APP_MSG_RESPONSE_GETCONFIG_T configResponse = (APP_MSG_RESPONSE_GETCONFIG_T)Utils.Deserialize(ndefMessage[0].Payload.Skip(Marshal.SizeOf(typeof(MimePayloadHeader))).ToArray(), typeof(APP_MSG_RESPONSE_GETCONFIG_T));

                    // Url keeps all 174 bytes regardless of len. Offset stays signed, so 0xFF
                    // becomes -1. An unknown unit byte becomes an undefined EUnit value without
                    // error. Lock is true only for the value 1.
                    ndefResponse = new ConfigResponse()
                    {
                        UrlLen = configResponse.len,
                        Url = configResponse.url,
                        Offset = Convert.ToInt32(configResponse.offset),
                        Resolution = configResponse.resolution,
                        Unit = (EUnit)configResponse.unit,
                        Lock = configResponse._lock == 1,
                        Id = configResponse.id,
                        Temperature = configResponse.temperature,
                        Count = configResponse.count
                    };
                }

                return ndefResponse;
            }
            catch
            {
                return null;
            }          
        }

        /// <summary>
        /// msgId is the id that the reply header must carry for the reply to be accepted.
        /// </summary>
        public ResultOnlyResponse GetResultOnlyResponse(NdefMessage ndefMessage, APP_MSG_ID_T msgId)
        {
            try
            {
                ResultOnlyResponse ndefResponse = null;

                MimePayloadHeader mimePayloadHeader = (MimePayloadHeader)Utils.Deserialize(ndefMessage[0].Payload, typeof(MimePayloadHeader));

                // There is no total-length check here. The payload needs at least 6 bytes (2 for
                // the header, 4 for the result), and any bytes past that are ignored.
                if (ndefMessage.Count == 1
                    && ndefMessage[0].TypeNameFormat == NdefRecord.TypeNameFormatType.Mime
                    && ndefMessage[0].Type.SequenceEqual(Encoding.UTF8.GetBytes("n/p"))
                    && mimePayloadHeader.msgId == msgId
                    && mimePayloadHeader.direction == Direction.Incoming)
                {
                    MSG_RESPONSE_RESULTONLY_T resultonlyResponse = (MSG_RESPONSE_RESULTONLY_T)Utils.Deserialize(ndefMessage[0].Payload.Skip(Marshal.SizeOf(typeof(MimePayloadHeader))).ToArray(), typeof(MSG_RESPONSE_RESULTONLY_T));

                    // Codes outside MSG_ERR, such as 0x10001, fall to the discard arm and report
                    // UnknownCommand.
                    ndefResponse = new ResultOnlyResponse()
                    {
                        Result = resultonlyResponse.result switch
                        {
                            MSG_ERR.MSG_OK => EResult.Ok,
                            MSG_ERR.MSG_ERR_UNKNOWN_COMMAND => EResult.UnknownCommand,
                            MSG_ERR.MSG_ERR_NO_RESPONSE => EResult.NoResponse,
                            MSG_ERR.MSG_ERR_INVALID_COMMAND_SIZE => EResult.InvalidCommandSize,
                            MSG_ERR.MSG_ERR_INVALID_PARAMETER => EResult.InvalidParameter,
                            MSG_ERR.MSG_ERR_INVALID_PRECONDITION => EResult.InvalidPrecondition,
                            _ => EResult.UnknownCommand
                        }
                    };
                }

                return ndefResponse;
            }
            catch
            {
                return null;
            }
        }
    }
}
