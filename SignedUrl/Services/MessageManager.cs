/*
 * Runs request and reply exchanges with a tag over NFC. A command is encoded as an NDEF message
 * and written, then the tag is read again and again until its content differs from what was
 * written, and that content is decoded as the reply. Reading the config returns the decoded reply
 * or null. Writing the config returns true only when the reply's Result is Ok. Any exception,
 * including a failed write, becomes null or false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NdefLibrary.Ndef;
using SignedUrl.Interfaces;
using SignedUrl.Messages;
using SignedUrl.Messages.Models;
using static SignedUrl.Messages.Models.Protocol;

namespace SignedUrl.Services
{
    public class MessageManager : IMessageManager
    {
        private readonly INfcManager _nfcManager;
        private readonly CommandToNdef _commandToNdef = new CommandToNdef();
        private readonly NdefToResponse _ndefToResponse = new NdefToResponse();

        public MessageManager(INfcManager nfcManager)
        {
            this._nfcManager = nfcManager;
        }

        public async Task<ConfigResponse> ReadConfigAsync()
        {
            try
            {
                ConfigResponse result = null;

                var ndefWrMessage = _commandToNdef.GetConfigCommand();
                var writeSuccess = await _nfcManager.WriteNdefAsync(ndefWrMessage);
                if (!writeSuccess)
                {
                    throw new Exception("Write failed");
                }

                // Polls at most 50 times with a 10 ms pause after each unchanged read, so the wait
                // is about 500 ms plus read time. If the tag still holds the written command after
                // that, result stays null.
                for (int i = 0; i < 50; i++)
                {
                    var ndefRdMessage = await _nfcManager.ReadNdefAsync();
                    // A read that matches the written command byte for byte means the tag has not
                    // replied yet. Any other content is taken as the reply.
                    var success = !ndefRdMessage.ToByteArray().SequenceEqual(ndefWrMessage.ToByteArray());
                    if (success)
                    {
                        result = _ndefToResponse.GetConfigResponse(ndefRdMessage);
                        break;
                    }
                    await Task.Delay(10);
                }

                return result;
            }
            catch
            {
                // Failures from the write, the reads or the decoding all end here, so callers only
                // see null.
                return null;
            }
        }

        public async Task<bool> WriteConfigAsync(ConfigCommand configCommand)
        {
            try
            {
                ResultOnlyResponse result = null;

                var ndefWrMessage = _commandToNdef.SetConfigCommand(configCommand);
                var writeSuccess = await _nfcManager.WriteNdefAsync(ndefWrMessage);
                if (!writeSuccess)
                {
                    throw new Exception("Write failed");
                }

                for (int i = 0; i < 50; i++)
                {
                    var ndefRdMessage = await _nfcManager.ReadNdefAsync();
                    var success = !ndefRdMessage.ToByteArray().SequenceEqual(ndefWrMessage.ToByteArray());
                    if (success)
                    {
                        result = _ndefToResponse.GetResultOnlyResponse(ndefRdMessage, APP_MSG_ID_T.APP_MSG_ID_SETCONFIG);
                        break;
                    }
                    await Task.Delay(10);
                }

                // If no reply came, result is null and the exception is caught below, giving
                // false. A Result of Ok means success.
                if (result.Result == EResult.Ok)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
