/*
 * Platform-neutral result codes that NdefToResponse maps raw device error codes onto.
 */
namespace SignedUrl.Messages.Models
{
    public enum EResult
    {
        Ok,
        UnknownCommand,
        NoResponse,
        InvalidCommandSize,
        InvalidParameter,
        InvalidPrecondition,
    }
}
