// Stand-in for Xamarin.Essentials (the served 1.8.1 throws on this platform): Preferences, kept in
// preferences.json in the data folder (STUB_DATA_DIR). Callers: App.cs, TutorialViewModel.cs, VenueService.cs,
// CartService.cs, MerchantService.cs, AuthenticationService.cs, SecureStorageService.cs.
using System;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string FileName = "preferences.json";

        /// <summary>
        /// The stored value, or defaultValue when the key is absent or holds a value of another type.
        /// </summary>
        public static bool Get(string key, bool defaultValue)
        {
            var value = DataFolder.Read(FileName, CheckKey(key));
            return value != null && value.Type == JTokenType.Boolean ? value.Value<bool>() : defaultValue;
        }

        /// <summary>
        /// The stored value, or defaultValue when the key is absent or holds a value of another type.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            var value = DataFolder.Read(FileName, CheckKey(key));
            return value != null && value.Type == JTokenType.String ? value.Value<string>() : defaultValue;
        }

        public static void Set(string key, bool value)
        {
            CheckKey(key);
            DataFolder.Update(FileName, store => store[key] = value);
        }

        /// <summary>
        /// Stores the value; a null value removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            CheckKey(key);
            DataFolder.Update(FileName, store => store[key] = value);
        }

        public static void Remove(string key)
        {
            CheckKey(key);
            DataFolder.Update(FileName, store => store.Remove(key));
        }

        static string CheckKey(string key)
        {
            return key ?? throw new ArgumentNullException(nameof(key));
        }
    }
}
