/*
 * Enumerates four states an Apple sign-in credential check can report.
 */
namespace Fenlerel.Mobile.v2.Models
{
    public enum AppleSignInCredentialState
    {
        Authorized, Revoked, NotFound, Unknown
    }
}
