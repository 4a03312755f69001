/*
 * Generic contract for a popup that asynchronously yields a result of type T.
 */
using System.Threading.Tasks;

namespace SignedUrl.Interfaces
{
    public interface IPopupResult<T>
    {
        Task<T> GetResultAsync();
    }
}
