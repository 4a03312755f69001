/*
 * Builds NDEF messages that carry app commands. Each method fills a MimePayloadHeader with a
 * message ID and the outgoing direction, serializes it with Utils.Serialize and wraps the bytes in
 * a single MIME record typed "n/p". The get-config request is the header alone; the set-config
 * request appends a serialized APP_MSG_CMD_SETCONFIG_T built from a ConfigCommand.
 */
using NdefLibrary.Ndef;
using SignedUrl.Helpers;
using SignedUrl.Messages.Models;
using static SignedUrl.Messages.Models.Protocol;
using System;
using System.Linq;
using System.Text;

namespace SignedUrl.Messages
{
    public class CommandToNdef
    {
        public NdefMessage GetConfigCommand()
        {
            NdefMessage ndefMessage = new NdefMessage();

            var getConfig = new MimePayloadHeader
            {
                msgId = APP_MSG_ID_T.APP_MSG_ID_GETCONFIG,
                direction = Direction.Outgoing
            };

           ndefMessage.Add(new NdefRecord()
            {
                TypeNameFormat = NdefRecord.TypeNameFormatType.Mime,
                Type = Encoding.UTF8.GetBytes("n/p"),
                Payload = Utils.Serialize(getConfig),
          });

            return ndefMessage;
        }

        public NdefMessage SetConfigCommand(ConfigCommand configCommand)
        {
            NdefMessage ndefMessage = new NdefMessage();

            var header = new MimePayloadHeader
            {
                msgId = APP_MSG_ID_T.APP_MSG_ID_SETCONFIG,
                direction = Direction.Outgoing
            };

            // Offset goes through Convert.ToSByte, which throws OverflowException outside
            // -128..127 (for example 200), so a bad offset fails here before any message is built.
            var setConfigCommand = new APP_MSG_CMD_SETCONFIG_T
            {
                len = (byte)configCommand.UrlLen,
                url = configCommand.Url,
                offset = Convert.ToSByte(configCommand.Offset),
                resolution = (byte)configCommand.Resolution,
                unit = (byte)configCommand.Unit,
                key = configCommand.Key,
                _lock = configCommand.Lock ? (byte)1 : (byte)0
            };

            // Header bytes come first and the command body follows directly after them, both in
            // the same record payload.
            byte[] ndefSetConfigCommand = Utils.Serialize(header).Concat(Utils.Serialize(setConfigCommand)).ToArray();

            ndefMessage.Add(new NdefRecord()
            {
                TypeNameFormat = NdefRecord.TypeNameFormatType.Mime,
                Type = Encoding.UTF8.GetBytes("n/p"),
                Payload = ndefSetConfigCommand,
            });

            return ndefMessage;
        }
    }
}
