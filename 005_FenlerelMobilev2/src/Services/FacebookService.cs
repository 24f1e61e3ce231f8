/*
 * Wraps the shared cross-platform Facebook client so callers can request profile fields, read the
 * active token and its expiry, check login state and log out; every member delegates directly to
 * CrossFacebookClient.Current.
 */
using System.Threading.Tasks;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Abstractions;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class FacebookService : IFacebookService
	{
		public FacebookService()
		{
			CrossFacebookClient.Current.OnUserData += Current_OnUserData;
		}

		private void Current_OnUserData(object sender, FBEventArgs<string> e)
		{
		}

		public async Task<FacebookResponse<string>> RequestUserDataAsync()
		{
			// Asks the client for six profile fields and passes its response, with the data as a
			// string, straight back to the caller.
			return await CrossFacebookClient.Current.RequestUserDataAsync(new[] { "id", "first_name", "last_name", "gender", "email", "name" });
		}

		public void Logout()
		{
			CrossFacebookClient.Current.Logout();
		}

		public string GetAccessToken()
		{
			return CrossFacebookClient.Current.ActiveToken;
		}

		public System.DateTime GetExpiryTime()
		{
			return CrossFacebookClient.Current.TokenExpirationDate;
		}

		public bool IsLoggedIn()
		{
			return CrossFacebookClient.Current.IsLoggedIn;
		}
	}
}
