// Stand-in for Plugin.FacebookClient (not served here): a Facebook sign-in stand-in for FacebookService.cs and
// AuthenticationService.cs. The profile and token come from the settings STUB_FACEBOOK_PROFILE (JSON text of the
// profile) and STUB_FACEBOOK_TOKEN, read at each use; with either unset the login is cancelled. The token lives
// STUB_FACEBOOK_EXPIRES_IN seconds (default 5184000, 60 days) from sign-in.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public static class CrossFacebookClient
    {
        static readonly FacebookClientImplementation implementation = new FacebookClientImplementation();

        public static IFacebookClient Current => implementation;
    }

    public interface IFacebookClient
    {
        event EventHandler<FBEventArgs<string>> OnUserData;

        string ActiveToken { get; }

        DateTime TokenExpirationDate { get; }

        bool IsLoggedIn { get; }

        Task<FacebookResponse<string>> RequestUserDataAsync(string[] fieldsRequested);

        void Logout();
    }

    public enum FacebookActionStatus
    {
        Completed,
        Canceled
    }

    public class FacebookResponse<T>
    {
        public FacebookResponse(FacebookActionStatus status, T data)
        {
            Status = status;
            Data = data;
        }

        public FacebookActionStatus Status { get; }

        public T Data { get; }
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }

        public FacebookActionStatus Status { get; }
    }

    /// <summary>
    /// Signs in when asked for user data: with STUB_FACEBOOK_PROFILE and STUB_FACEBOOK_TOKEN set the answer is
    /// Completed with the profile text, else Canceled with no data. The state lasts until Logout.
    /// </summary>
    public class FacebookClientImplementation : IFacebookClient
    {
        const string ProfileSetting = "STUB_FACEBOOK_PROFILE";
        const string TokenSetting = "STUB_FACEBOOK_TOKEN";
        const string ExpiresInSetting = "STUB_FACEBOOK_EXPIRES_IN";
        const int DefaultExpiresInSeconds = 60 * 24 * 60 * 60;

        readonly object gate = new object();

        public event EventHandler<FBEventArgs<string>> OnUserData;

        public string ActiveToken { get; private set; }

        public DateTime TokenExpirationDate { get; private set; }

        public bool IsLoggedIn { get; private set; }

        public Task<FacebookResponse<string>> RequestUserDataAsync(string[] fieldsRequested)
        {
            if (fieldsRequested == null)
            {
                throw new ArgumentNullException(nameof(fieldsRequested));
            }

            // Apart from the null check, fieldsRequested is ignored: the answer is the profile
            // text exactly as set, whatever fields are asked for, unlike Plugin.FacebookClient,
            // which asks Facebook for just those fields.
            var profile = Environment.GetEnvironmentVariable(ProfileSetting);
            var token = Environment.GetEnvironmentVariable(TokenSetting);

            FacebookResponse<string> response;
            if (string.IsNullOrEmpty(profile) || string.IsNullOrEmpty(token))
            {
                response = new FacebookResponse<string>(FacebookActionStatus.Canceled, null);
            }
            else
            {
                lock (gate)
                {
                    ActiveToken = token;
                    TokenExpirationDate = DateTime.Now.AddSeconds(ReadExpiresIn());
                    IsLoggedIn = true;
                }
                response = new FacebookResponse<string>(FacebookActionStatus.Completed, profile);
            }

            OnUserData?.Invoke(this, new FBEventArgs<string>(response.Data, response.Status));
            return Task.FromResult(response);
        }

        public void Logout()
        {
            lock (gate)
            {
                ActiveToken = null;
                TokenExpirationDate = default;
                IsLoggedIn = false;
            }
        }

        static int ReadExpiresIn()
        {
            var text = Environment.GetEnvironmentVariable(ExpiresInSetting);
            if (string.IsNullOrWhiteSpace(text))
            {
                return DefaultExpiresInSeconds;
            }
            if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0)
            {
                return seconds;
            }
            throw new FormatException($"{ExpiresInSetting} must be a whole number of seconds, not \"{text}\"");
        }
    }
}
