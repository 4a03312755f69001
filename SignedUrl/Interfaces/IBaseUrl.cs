/*
 * Contract for supplying a base URL string through one getter.
 */
namespace SignedUrl.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
    }
}
