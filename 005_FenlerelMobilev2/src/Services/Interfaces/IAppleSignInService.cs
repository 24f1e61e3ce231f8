/*
 * Contract for Apple sign-in: an availability flag, a credential-state lookup by user id, and
 * interactive sign-in.
 */
using System.Threading.Tasks;
using Plugin.FacebookClient;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IAppleSignInService
    {
		bool IsAvailable { get; }

		Task<AppleSignInCredentialState> GetCredentialState(string userId);

		Task<AppleAccount> SignInAsync();
    }
}
