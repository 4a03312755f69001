/*
 * Holds the mapped outcome of a reply that carries only a result code.
 */
namespace SignedUrl.Messages.Models
{
    public class ResultOnlyResponse
    {
        public EResult Result { get; set; }
    }
}
