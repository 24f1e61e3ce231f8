/*
 * Stores and reads string values in platform secure storage and falls back to plain Preferences
 * under the same key whenever the secure call throws.
 */
using System.Threading.Tasks;
using MvvmCross.Logging;
using Xamarin.Essentials;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class SecureStorageService : ISecureStorageService
	{
		private readonly IMvxLog log;

		public SecureStorageService(IMvxLogProvider logProvider)
		{
			log = logProvider.GetLogFor<SecureStorageService>();
		}

		public async Task Set(string key, string value)
		{
			try
			{
				await SecureStorage.SetAsync(key, value);
			}
			catch (System.Exception e)
			{
				log.Error(e.Message);
				Preferences.Set(key, value);
			}
		}
        
        public async Task<string> Get(string key, string defaultValue = null)
		{
			try
			{
				// A missing key yields defaultValue, and the Preferences fallback likewise returns
				// defaultValue when it has no entry.
				return await SecureStorage.GetAsync(key) ?? defaultValue;
			}
			catch (System.Exception e)
			{
				log.Error(e.Message);
				return Preferences.Get(key, defaultValue);
			}
		}
	}
}
