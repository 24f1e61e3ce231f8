// Stand-in for Plugin.GoogleClient (not served here): a Google sign-in stand-in for GoogleSignInService.cs. The
// user comes from the setting STUB_GOOGLE_USER ("id|email|name") and the id token from STUB_GOOGLE_TOKEN, both
// read at each use; with STUB_GOOGLE_USER unset the login is cancelled.
using System;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient
{
    public static class CrossGoogleClient
    {
        static readonly GoogleClientImplementation implementation = new GoogleClientImplementation();

        public static IGoogleClientManager Current => implementation;
    }

    public interface IGoogleClientManager
    {
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        string IdToken { get; }

        Task<GoogleResponse<GoogleUser>> LoginAsync();
    }

    public enum GoogleActionStatus
    {
        Completed,
        Canceled
    }

    public class GoogleResponse<T>
    {
        public GoogleResponse(T data, GoogleActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }

        public GoogleActionStatus Status { get; }
    }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, GoogleActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }

        public GoogleActionStatus Status { get; }
    }

    /// <summary>
    /// LoginAsync raises OnLogin before it completes: with the user of STUB_GOOGLE_USER (Completed) or with no
    /// data (Canceled). A malformed STUB_GOOGLE_USER throws GoogleClientBaseException.
    /// </summary>
    public class GoogleClientImplementation : IGoogleClientManager
    {
        const string UserSetting = "STUB_GOOGLE_USER";
        const string TokenSetting = "STUB_GOOGLE_TOKEN";

        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public string IdToken { get; private set; }

        public Task<GoogleResponse<GoogleUser>> LoginAsync()
        {
            var text = Environment.GetEnvironmentVariable(UserSetting);

            GoogleResponse<GoogleUser> response;
            if (string.IsNullOrEmpty(text))
            {
                IdToken = null;
                response = new GoogleResponse<GoogleUser>(default, GoogleActionStatus.Canceled);
            }
            else
            {
                var parts = text.Split('|');
                if (parts.Length != 3 || string.IsNullOrWhiteSpace(parts[0]))
                {
                    throw new GoogleClientBaseException($"{UserSetting} must be \"id|email|name\", not \"{text}\"");
                }
                IdToken = Environment.GetEnvironmentVariable(TokenSetting);
                var user = new GoogleUser
                {
                    Id = parts[0],
                    Email = parts[1],
                    Name = parts[2]
                };
                response = new GoogleResponse<GoogleUser>(user, GoogleActionStatus.Completed);
            }

            OnLogin?.Invoke(this, new GoogleClientResultEventArgs<GoogleUser>(response.Data, response.Status));
            return Task.FromResult(response);
        }
    }
}
