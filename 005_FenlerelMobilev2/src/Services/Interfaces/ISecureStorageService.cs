/*
 * Async string key-value storage, where Get accepts a default value that itself defaults to null.
 */
using System.Threading.Tasks;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface ISecureStorageService
    {
        Task Set(string key, string value);

        Task<string> Get(string key, string defaultValue = null);
    }
}
