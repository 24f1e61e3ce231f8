// Stand-in for Plugin.DeviceInfo (not served here): the device id sent as deviceID at sign-in and sign-up. It is
// the setting STUB_DEVICE_ID, read at each use; unset, a Guid made once and kept in the file "device-id" of the
// data folder (STUB_DATA_DIR, default "fenlerel-data" under the system temp folder).
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly DeviceInfoImplementation implementation = new DeviceInfoImplementation();

        public static IDeviceInfo Current => implementation;
    }

    public interface IDeviceInfo
    {
        string Id { get; }
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        const string IdSetting = "STUB_DEVICE_ID";
        const string DataDirSetting = "STUB_DATA_DIR";
        const string IdFileName = "device-id";

        static readonly object gate = new object();

        public string Id
        {
            get
            {
                var id = Environment.GetEnvironmentVariable(IdSetting);
                if (!string.IsNullOrWhiteSpace(id))
                {
                    return id.Trim();
                }
                return ReadOrCreateStoredId();
            }
        }

        static string ReadOrCreateStoredId()
        {
            lock (gate)
            {
                var folder = Environment.GetEnvironmentVariable(DataDirSetting);
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "fenlerel-data");
                }
                var path = Path.Combine(folder, IdFileName);

                if (File.Exists(path))
                {
                    var stored = File.ReadAllText(path).Trim();
                    if (stored.Length > 0)
                    {
                        return stored;
                    }
                }

                Directory.CreateDirectory(folder);
                var id = Guid.NewGuid().ToString();
                File.WriteAllText(path, id);
                return id;
            }
        }
    }
}
