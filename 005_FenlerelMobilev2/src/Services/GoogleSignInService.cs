/*
 * Runs a Google sign-in through the shared Google client and turns the signed-in user into a
 * GoogleAccount. SignInAsync clears the previous account, subscribes to the login event and awaits
 * the login. It then returns whatever the event handler stored in the shared field. The result is
 * null if no user data arrived or the login threw a GoogleClientBaseException.
 */
using System.Threading.Tasks;
using MvvmCross.Logging;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class GoogleSignInService : IGoogleSignInService
	{
		private readonly IMvxLog log;
		private IGoogleClientManager googleClientManager;
		private GoogleAccount googleAccount;

		public bool IsAvailable => false;

		public GoogleSignInService(IMvxLogProvider logProvider)
		{
			log = logProvider.GetLogFor<GoogleSignInService>();
		}

		public async Task<GoogleAccount> SignInAsync()
		{
			googleAccount = null;

			googleClientManager = CrossGoogleClient.Current;
			googleClientManager.OnLogin += OnLoginCompleted;
			try
			{
				await googleClientManager.LoginAsync();
			}
			catch (GoogleClientBaseException e)
			{
                log.Error(e.Message);
            }
            return googleAccount;
		}

		private void OnLoginCompleted(object sender, GoogleClientResultEventArgs<GoogleUser> loginEventArgs)
		{
			if (loginEventArgs.Data != null)
			{
				googleAccount = new GoogleAccount();

				var googleUser = loginEventArgs.Data;
				googleAccount.Email = googleUser.Email;
				googleAccount.Name = googleUser.Name;
				googleAccount.UserId = googleUser.Id;
				googleAccount.Token = CrossGoogleClient.Current.IdToken; // needed for login
			}
            // Detaches the handler after each login event, because the next SignInAsync call
            // attaches it again and would otherwise leave two handlers on the client.
            googleClientManager.OnLogin -= OnLoginCompleted;
		}
	}
}
