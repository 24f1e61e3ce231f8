/*
 * Holds remote configuration as a JObject, filled either from a cache or by fetching the latest.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
	public interface IRemoteConfigService
    {
        JObject Configuration { get; }

        Task LoadCachedConfiguration();

        Task FetchLatestConfiguration();
    }
}
