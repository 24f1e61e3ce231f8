// Stand-in for Xamarin.Essentials (the served 1.8.1 throws on this platform): SecureStorage, kept in
// securestorage.json in the data folder (STUB_DATA_DIR), apart from Preferences. Not encrypted: there is no
// key store here. Callers: AuthenticationService.cs, SecureStorageService.cs.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        const string FileName = "securestorage.json";

        /// <summary>
        /// The stored value, or null when the key is absent.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            var value = DataFolder.Read(FileName, key);
            return Task.FromResult(value != null && value.Type == JTokenType.String ? value.Value<string>() : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            DataFolder.Update(FileName, store => store[key] = value);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the key; true when it was there.
        /// </summary>
        public static bool Remove(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return DataFolder.Update(FileName, store => store.Remove(key));
        }
    }
}
