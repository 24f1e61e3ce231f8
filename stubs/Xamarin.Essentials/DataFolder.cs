// Stand-in for Xamarin.Essentials (the served 1.8.1 throws on this platform): the JSON key/value files that hold
// Preferences and SecureStorage, in the data folder STUB_DATA_DIR (default "fenlerel-data" under the system temp
// folder). Folder and file are found and read at each use, so a second app start in the same process, or another
// process, sees what the first one wrote.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    static class DataFolder
    {
        const string DataDirSetting = "STUB_DATA_DIR";

        static readonly object gate = new object();

        public static string Path
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataDirSetting);
                return string.IsNullOrWhiteSpace(folder)
                    ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fenlerel-data")
                    : folder;
            }
        }

        /// <summary>
        /// Reads the named file of the data folder; an absent file is an empty store.
        /// </summary>
        public static JToken Read(string fileName, string key)
        {
            lock (gate)
            {
                Load(fileName).TryGetValue(key, out var value);
                return value;
            }
        }

        /// <summary>
        /// Applies a change to the named file and writes it back.
        /// </summary>
        public static T Update<T>(string fileName, Func<JObject, T> change)
        {
            lock (gate)
            {
                var store = Load(fileName);
                var result = change(store);
                var folder = Path;
                Directory.CreateDirectory(folder);
                var path = System.IO.Path.Combine(folder, fileName);
                var temporary = path + ".tmp";
                File.WriteAllText(temporary, store.ToString());
                if (File.Exists(path))
                {
                    File.Replace(temporary, path, null);
                }
                else
                {
                    File.Move(temporary, path);
                }
                return result;
            }
        }

        static JObject Load(string fileName)
        {
            var path = System.IO.Path.Combine(Path, fileName);
            if (!File.Exists(path))
            {
                return new JObject();
            }
            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }
    }
}
