// Stand-in for Plugin.Fingerprint (not served here): the device's biometric sensor. STUB_FINGERPRINT, read at each
// call, says what the device has: "unavailable" (default), "nopermission", "noface", "pass" (available and the user
// authenticates) or "fail" (available, authentication fails).
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new SettingsFingerprint();

        private class SettingsFingerprint : IFingerprint
        {
            public Task<FingerprintAvailability> GetAvailabilityAsync(bool trialMode = false)
            {
                return Task.FromResult(Availability(Setting()));
            }

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
            {
                var setting = Setting();
                var authenticated = Availability(setting) == FingerprintAvailability.Available && setting == "pass";
                // Writes the title and reason to the console, where the library shows them in the
                // system's biometric prompt; no user input is awaited here.
                Console.WriteLine($"[Fingerprint] \"{config.Title}\" \"{config.Reason}\" -> {(authenticated ? "authenticated" : "not authenticated")}");
                return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = authenticated });
            }

            private static string Setting()
            {
                return (Environment.GetEnvironmentVariable("STUB_FINGERPRINT") ?? "unavailable").Trim().ToLowerInvariant();
            }

            private static FingerprintAvailability Availability(string setting)
            {
                switch (setting)
                {
                    case "pass":
                    case "fail":
                        return FingerprintAvailability.Available;
                    case "nopermission":
                        return FingerprintAvailability.NoPermission;
                    case "noface":
                        return FingerprintAvailability.NoFace;
                    default:
                        return FingerprintAvailability.Unavailable;
                }
            }
        }
    }
}
