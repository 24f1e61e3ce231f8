/*
 * Holds the app's remote configuration as a JObject, filled either from the configuration endpoint
 * or from a copy cached in secure storage. FetchLatestConfiguration caches a non-null response
 * before exposing it, and LoadCachedConfiguration restores that cached copy. Callers can therefore
 * load the cache first and fetch fresh data afterwards.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class RemoteConfigService : BaseHttpService, IRemoteConfigService
	{
		public JObject Configuration { get; private set; }

		private readonly IMvxLog log;
		private readonly ISecureStorageService secureStorageService;

		private const string configurationCacheKey = "remote_config_key";


		public RemoteConfigService(IMvxLogProvider logProvider, ISecureStorageService secureStorageService)
		{
			this.secureStorageService = secureStorageService;
			log = logProvider.GetLogFor<RemoteConfigService>();
		}

		public async Task FetchLatestConfiguration()
		{
			var (rconfig, _) = await SendRequestAsync<JObject>(GlobalSettings.Instance.RemoteConfigEndpoint, HttpMethod.Get);


			// A null response leaves both Configuration and the cache as they were; the cache
			// result is not checked before Configuration is replaced.
			if (rconfig != null)
			{
				await CacheConfiguration(rconfig);
				Configuration = rconfig;
			}
		}

		public async Task LoadCachedConfiguration()
		{
			var config = await secureStorageService.Get(configurationCacheKey);
			if (config != null)
			{
				try
				{
					// A cached value that fails to parse is logged and ignored, so Configuration
					// keeps its previous value.
					Configuration = JsonConvert.DeserializeObject<JObject>(config);
				}
				catch (Exception)
				{
					log.Error("Could not deserialise cached remote configuration");
				}
			}
		}

		private async Task<bool> CacheConfiguration(JObject toSave)
		{
			try
			{
				await secureStorageService.Set(configurationCacheKey, JsonConvert.SerializeObject(toSave));
				return true;
			}
			catch (Exception)
			{
				log.Error("Could not deserialise cached remote configuration");
			}

			return false;
		}
	}
}
