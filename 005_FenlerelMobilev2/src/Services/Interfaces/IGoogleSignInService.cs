/*
 * Contract for Google sign-in: an availability flag and an interactive sign-in that yields a
 * GoogleAccount.
 */
using System.Threading.Tasks;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IGoogleSignInService
    {
		bool IsAvailable { get; }
		Task<GoogleAccount> SignInAsync();
    }
}
