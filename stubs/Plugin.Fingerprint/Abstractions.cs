// Stand-in for Plugin.Fingerprint (not served here): the biometric types the app's BiometricService passes on.
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoPermission,
        NoFace,
        Unavailable
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        /// <summary>
        /// Settable here, whereas the library derives Authenticated from the result's status.
        /// </summary>
        public bool Authenticated { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync(bool trialMode = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config);
    }
}
