/*
 * Contract over the fingerprint plugin for checking biometric availability and running an
 * authentication prompt with a given message.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IBiometricService
    {
        Task<FingerprintAvailability> IsAvailableAsync();

        Task<FingerprintAuthenticationResult> AuthenticateAsync(string message);
    }
}
