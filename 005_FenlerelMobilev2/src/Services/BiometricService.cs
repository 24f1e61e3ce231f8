/*
 * Exposes the injected fingerprint plugin through IBiometricService. It checks availability with
 * trial mode off and prompts with a fixed Authenticate title and the caller's message.
 */
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading.Tasks;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
    public class BiometricService : IBiometricService
    {
        private readonly IFingerprint biometric;

        public BiometricService(IFingerprint biometric)
        {
            this.biometric = biometric;
        }

        public async Task<FingerprintAvailability> IsAvailableAsync()
        {
            return await biometric.GetAvailabilityAsync(trialMode: false);
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(string message)
        {
            return await biometric.AuthenticateAsync(new AuthenticationRequestConfiguration("Authenticate", message));
        }
    }

}
