/*
 * Contract for reading the device configuration and writing a new one asynchronously.
 */
using SignedUrl.Messages.Models;
using System.Threading.Tasks;

namespace SignedUrl.Interfaces
{
    public interface IMessageManager
    {
        Task<ConfigResponse> ReadConfigAsync();

        Task<bool> WriteConfigAsync(ConfigCommand configCommand);
    }
}
