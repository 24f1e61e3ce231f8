/*
 * Manages the app's signed-in state. Email, merchant, Facebook, Apple and Google logins post
 * credentials to a server endpoint through the inherited SendRequestAsync, and any token that
 * comes back goes to SetAuthenticationToken. That method updates IsLoggedIn, IsMerchant and the
 * token field, publishes an AuthenticationMessage, and writes the token and role to secure storage
 * so that RestoreSession can reload them later. IsBusy blocks re-entry: the restore, login, signup
 * and logout methods return false at once while another of them is running. Server rejections are
 * reported by publishing a LogInFailed or SignupFailed message, not by throwing, and
 * SendRequestAuthAsync adds the current token as a bearer header to later calls.
 */
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using System;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Legacy.Common;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using Fenlerel.Mobile.v2.Services.Interfaces;
using System.Threading.Tasks;
using LoginResult = Fenlerel.Common.DomainClasses.Interfaces.Mobile.LOGIN_Response;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Xamarin.Essentials;

namespace Fenlerel.Mobile.v2.Services
{
    public class AuthenticationService : BaseHttpService, IAuthenticationService
    {
        const string tokenStoreKey = "authentication_token";
        /// <summary>
        /// Holds IsMerchant written as text ("True" or "False"), which RestoreSession reads back
        /// with Boolean.Parse.
        /// </summary>
        const string tokenTypeStoreKey = "authentication_token_type"; // merchant or customer
        /// <summary>
        /// Kept in Preferences rather than secure storage; it is set true only after a successful
        /// Apple login and false on logout, and the resume check reads it to decide whether revoked
        /// Apple credentials should end the session.
        /// </summary>
        const string appleLoggedInKey = "apple_logged_in";
        /// <summary>
        /// These three hold the last Apple user id, email and name, and are sent with the next
        /// Apple request, so a sign-in that returns empty fields still carries the earlier values.
        /// </summary>
        const string appleUserIdKey = "apple_userid_key";
        const string appleNameKey = "apple_name_key";
        const string appleEmailKey = "apple_email_key";

        readonly IMvxLog log;
        readonly IMvxMessenger messenger;
        readonly ISecureStorageService secureStorage;
        readonly IFacebookService facebookService;
        readonly IPushNotificationService pushNotification;
        readonly IAppleSignInService appleSignInService;
        readonly IGoogleSignInService googleSignInService;
        readonly IAnalyticsService analyticsService;

        /// <summary>
        /// Bearer token used by SendRequestAuthAsync; it becomes "" rather than null after a
        /// logout.
        /// </summary>
        string token;

        /// <summary>
        /// Set true for the duration of a restore, login, signup or logout; SetAuthenticationToken
        /// and CheckAuthenticationOnResume do not consult it.
        /// </summary>
        public bool IsBusy { get; private set; }
        public bool IsLoggedIn { get; private set; }
        public bool IsMerchant { get; private set; }
        /// <summary>
        /// Captured once in the constructor; LogInWithAppleAsync checks this cached value, while
        /// LogInWithGoogleAsync asks the Google service directly each time.
        /// </summary>
        public bool IsAppleSignInAvailable { get; private set; }
        public bool IsGoogleSignInAvailable { get; private set; }

        public AuthenticationService(IMvxLogProvider logProvider,
                                     IMvxMessenger messenger,
                                     ISecureStorageService secureStorage,
                                     IFacebookService facebookService,
                                     IPushNotificationService pushNotification,
                                     IAppleSignInService appleSignInService,
                                     IGoogleSignInService googleSignInService,
                                     IAnalyticsService analyticsService)
        {
            this.log = logProvider.GetLogFor<AuthenticationService>();
            this.messenger = messenger;
            this.secureStorage = secureStorage;
            this.facebookService = facebookService;
            this.pushNotification = pushNotification;
            this.appleSignInService = appleSignInService;
            this.googleSignInService = googleSignInService;
            this.analyticsService = analyticsService;

            this.IsAppleSignInAvailable = appleSignInService.IsAvailable;
            this.IsGoogleSignInAvailable = googleSignInService.IsAvailable;
        }

        /// <summary>
        /// Checks the cached Apple user id only when Apple sign-in is available and an id is
        /// stored. Authorized leaves everything as it is. Revoked clears the cached Apple data and
        /// ends the session only if it came from Apple. NotFound clears the id and the Apple flag.
        /// Any other state changes nothing.
        /// </summary>
        public async Task CheckAuthenticationOnResume()
        {
            var appleAccountID = await secureStorage.Get(appleUserIdKey);

            if (appleSignInService.IsAvailable && !string.IsNullOrEmpty(appleAccountID))
            {
                var state = await appleSignInService.GetCredentialState(appleAccountID);
                if (state == AppleSignInCredentialState.Authorized)
                {
                    // Still authorized
                    return;
                }
                else if (state == AppleSignInCredentialState.Revoked)
                {
                    // Apple credentials revoked (other account?), remove userid
                    SecureStorage.Remove(appleUserIdKey);
                    SecureStorage.Remove(appleEmailKey);
                    SecureStorage.Remove(appleNameKey);

                    // Logging out only when the current session came from Apple lets an email,
                    // Facebook or Google session survive a revoked Apple credential.
                    if (Xamarin.Essentials.Preferences.Get(appleLoggedInKey, false))
                    {
                        // Log out
                        await SetAuthenticationToken(null);
                    }
                }
                else if (state == AppleSignInCredentialState.NotFound)
                {
                    // Not registered with Apple id - remove userid
                    SecureStorage.Remove(appleUserIdKey);

                    Xamarin.Essentials.Preferences.Set(appleLoggedInKey, false);
                }
            }
        }

        /// <summary>
        /// The Apple check runs before the stored token is read, because a revoked Apple session
        /// writes an empty token through SetAuthenticationToken(null), and the read below then
        /// finds nothing and returns false.
        /// </summary>
        public async Task<bool> RestoreSession()
        {
            var success = false;
            if (IsBusy) return success;

            IsBusy = true;

            await CheckAuthenticationOnResume();

            // Restore last used token from secure storage
            var storedToken = await secureStorage.Get(tokenStoreKey, null);
            var storedRole = await secureStorage.Get(tokenTypeStoreKey, null);

            // A missing or empty token returns false and leaves IsLoggedIn unchanged.
            if (!string.IsNullOrEmpty(storedToken))
            {
                // A missing role keeps the current IsMerchant value. For example, "True" parses to
                // true, while an unparseable value such as "merchant" throws FormatException and
                // falls back to false.
                if (!string.IsNullOrEmpty(storedRole))
                {
                    try
                    {
                        IsMerchant = Boolean.Parse(storedRole);
                    }
                    catch
                    {
                        IsMerchant = false;
                    }
                }
                // Stores the same token and role again and publishes LogInSuccess, so subscribers
                // react to a restored session just as they do to a fresh login.
                success = await SetAuthenticationToken(storedToken);
            }
            else
            {
                log.Trace("Restore session failed, no token stored");
            }
            IsBusy = false;
            return success;
        }

        public async Task<bool> LogInAsync(LoginRequest credentials)
        {
            var success = false;
            if (IsBusy) return success;

            IsBusy = true;
            var (loginResult, failData) = await SendRequestAsync<LoginResult>(GlobalSettings.Instance.LoginEndpoint, HttpMethod.Post, null, credentials);
            // IsBusy is cleared before SetAuthenticationToken runs, and that method does not check
            // the flag.
            IsBusy = false;

            // Success needs both a parsed result and a non-empty response.token; anything else
            // counts as a rejection.
            if (loginResult != null && !string.IsNullOrEmpty(loginResult.response.token))
            {
                success = await SetAuthenticationToken(loginResult.response.token);
                analyticsService.LogEvent(IAnalyticsService.loginSuccess, IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginEmail);
            }
            else
            {
                // The first server message text becomes the error shown to subscribers and logged
                // to analytics; with no messages, a generic text is used.
                var error = (failData != null && failData.Count > 0) ? failData[0].text : "Login failed, unknown reason!";
                messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, error));

                var param = new Dictionary<string, string>();
                param.Add(IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginEmail);
                param.Add(IAnalyticsService.paramError, error);
                analyticsService.LogEvent(IAnalyticsService.loginFail, param);
            }
            return success;
        }

        public async Task<bool> LogInWithFacebookAsync()
        {
            var success = false;
            if (IsBusy) return success;

            IsBusy = true;
            try
            {
                // A null response skips to the generic failure at the end of the method.
                var loginRequestResponse = await facebookService.RequestUserDataAsync();
                if (loginRequestResponse != null)
                {
                    // JObject.Parse throws on malformed JSON; the catch below logs it, and the
                    // caller gets the generic Facebook failure message.
                    JObject facebookJsonResult = Newtonsoft.Json.Linq.JObject.Parse(loginRequestResponse.Data);

                    if (facebookJsonResult != null)
                    {
                        // status sends "connected" for Completed and the lower-cased enum name
                        // otherwise. expiresIn is the whole number of seconds from now until the
                        // token expires; an expiry 90 minutes ahead gives 5400, and a past expiry
                        // gives a negative value.
                        var loginRequest = new FacebookLoginRequest()
                        {
                            accessToken = facebookService.GetAccessToken(),
                            email = facebookJsonResult["email"]?.ToString(),
                            first_name = facebookJsonResult["first_name"]?.ToString(),
                            last_name = facebookJsonResult["last_name"]?.ToString(),
                            name = facebookJsonResult["name"]?.ToString(),
                            userID = facebookJsonResult["id"]?.ToString(),
                            gender = facebookJsonResult["gender"]?.ToString(),
                            status = loginRequestResponse.Status == Plugin.FacebookClient.FacebookActionStatus.Completed ? "connected" : loginRequestResponse.Status.ToString().ToLower(),
                            expiresIn = (int)facebookService.GetExpiryTime().Subtract(DateTime.Now).TotalSeconds,
                            secret = "...",
                            sig = "...",
                            session_key = true,
                            firebaseID = pushNotification.NotificationToken,
                            deviceID = CrossDeviceInfo.Current.Id
                        };

                        var (loginResult, failData) = await SendRequestAsync<LoginResult>(GlobalSettings.Instance.LoginWithFacebookEndpoint, HttpMethod.Post, null, loginRequest);
                        IsBusy = false;

                        if (loginResult != null && !string.IsNullOrEmpty(loginResult.response.token))
                        {
                            success = await SetAuthenticationToken(loginResult.response.token);
                            analyticsService.LogEvent(IAnalyticsService.loginSuccess, IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginFacebook);
                            // Returning here skips the generic failure message below, so on a
                            // server rejection only the server's own error is published.
                            return success;
                        }
                        else
                        {
                            var error = (failData != null && failData.Count > 0) ? failData[0].text : "Login failed, unknown reason!";
                            messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, error));

                            var param = new Dictionary<string, string>();
                            param.Add(IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginFacebook);
                            param.Add(IAnalyticsService.paramError, error);
                            analyticsService.LogEvent(IAnalyticsService.loginFail, param);
                            return false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is only traced; the user-facing message published below does not
                // include its text.
                log.Trace("Could not login with facebook: " + exc.Message);
            }
            // Reached on success-less paths and on exceptions; a server rejection has already
            // published the server's message and returned.
            IsBusy = false;
            messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, "Could not login with facebook"));
            return false;
        }

        public async Task<bool> LogInWithAppleAsync()
        {
            // This returns before IsBusy is set, so no failure message is published when Apple
            // sign-in is unavailable.
            if (!this.IsAppleSignInAvailable) return false;

            var success = false;
            if (IsBusy) return success;

            IsBusy = true;

            // In social login track if this device already has logged in, previous user account, email, name

            var request = new AppleLoginRequest
            {
                UserId = await SecureStorage.GetAsync(appleUserIdKey),
                Email = await SecureStorage.GetAsync(appleEmailKey),
                Name = await SecureStorage.GetAsync(appleNameKey),
                RealUserStatus = null,
                Token = null,
                FirebaseID = pushNotification.NotificationToken,
                DeviceID = CrossDeviceInfo.Current.Id
            };

            // A null account, for example from a cancelled sign-in, skips the server call and
            // returns false without publishing any message.
            var account = await appleSignInService.SignInAsync();

            if (account != null)
            {
                // We've logged in, keep current state of credentials
                if (!string.IsNullOrEmpty(account.UserId))
                {
                    await SecureStorage.SetAsync(appleUserIdKey, account.UserId);
                    request.UserId = account.UserId;
                }
                if (!string.IsNullOrEmpty(account.Email))
                {
                    await SecureStorage.SetAsync(appleEmailKey, account.Email);
                    request.Email = account.Email;
                }
                if (!string.IsNullOrEmpty(account.Name))
                {
                    await SecureStorage.SetAsync(appleNameKey, account.Name);
                    request.Name = account.Name;
                }
                request.Token = account.Token;
                request.RealUserStatus = account.RealUserStatus;

                var (loginResult, failData) = await SendRequestAsync<LoginResult>(GlobalSettings.Instance.LoginWithAppleEndpoint, HttpMethod.Post, null, request);
                IsBusy = false;

                if (loginResult != null && !string.IsNullOrEmpty(loginResult.response.token))
                {
                    // Marks the session as Apple-based, so that CheckAuthenticationOnResume logs
                    // out if the credential is later revoked.
                    Xamarin.Essentials.Preferences.Set(appleLoggedInKey, true);

                    success = await SetAuthenticationToken(loginResult.response.token);
                    analyticsService.LogEvent(IAnalyticsService.loginSuccess, IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginApple);
                }
                else
                {
                    var error = (failData != null && failData.Count > 0) ? failData[0].text : "Login failed, unknown reason!";
                    messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, error));

                    var param = new Dictionary<string, string>();
                    param.Add(IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginApple);
                    param.Add(IAnalyticsService.paramError, error);
                    analyticsService.LogEvent(IAnalyticsService.loginFail, param);
                }
            }
            // This also covers the null-account path, where IsBusy would otherwise stay true and
            // block every later login.
            IsBusy = false;
            return success;
        }

        public async Task<bool> LogInWithGoogleAsync()
        {
            if (!this.googleSignInService.IsAvailable) return false;

            var success = false;
            if (IsBusy) return success;

            IsBusy = true;

            // In social login track if this device already has logged in, previous user account, email, name

            var request = new GoogleLoginRequest
            {
                UserId = await SecureStorage.GetAsync(appleUserIdKey),
                Email = await SecureStorage.GetAsync(appleEmailKey),
                Name = await SecureStorage.GetAsync(appleNameKey),
                Token = null,
                FirebaseID = pushNotification.NotificationToken,
                DeviceID = CrossDeviceInfo.Current.Id
            };

            // A null account returns false without publishing a message, as in the Apple flow.
            var account = await googleSignInService.SignInAsync();

            if (account != null)
            {
                // We've logged in, keep current state of credentials

                request.UserId = account.UserId;
                // The account values are copied as returned, including nulls, with no fallback to
                // stored data.
                request.Email = account.Email;
                request.Name = account.Name;
                request.Token = account.Token;

                var (loginResult, failData) = await SendRequestAsync<LoginResult>(GlobalSettings.Instance.LoginWithGoogleEndpoint, HttpMethod.Post, null, request);
                IsBusy = false;

                if (loginResult != null && !string.IsNullOrEmpty(loginResult.response.token))
                {
                    success = await SetAuthenticationToken(loginResult.response.token);
                    analyticsService.LogEvent(IAnalyticsService.loginSuccess, IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginGoogle);
                }
                else
                {
                    var error = (failData != null && failData.Count > 0) ? failData[0].text : "Login failed, unknown reason!";
                    messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, error));

                    var param = new Dictionary<string, string>();
                    param.Add(IAnalyticsService.paramLoginType, IAnalyticsService.valueLoginGoogle);
                    param.Add(IAnalyticsService.paramError, error);
                    analyticsService.LogEvent(IAnalyticsService.loginFail, param);
                }
            }
            IsBusy = false;
            return success;
        }

        /// <summary>
        /// The merchant endpoint answers with a generic RequestResult, not a LOGIN_Response, so the
        /// token has to be pulled out of its Data payload.
        /// </summary>
        public async Task<bool> LogInMerchantAsync(User credentials)
        {
            if (IsBusy) return false;

            IsBusy = true;
            var (result, failData) = await SendRequestAsync<RequestResult>(GlobalSettings.Instance.MerchantLoginEndpoint,
                                                                               HttpMethod.Post,
                                                                               null,
                                                                               credentials);
            IsBusy = false;

            var failMessage = "Login failed!";
            if (result != null)
            {
                if (result.State == RequestState.Success)
                {
                    // Find token in response data. { success: true, data: { id: "", apikey: "", name: "", accessToken: "..."}, msg: "" }
                    try
                    {
                        // The cast throws if Data is not a JToken, and the catch handles that. A
                        // missing accessToken key yields null, and the code falls through to the
                        // failure message.
                        var token = ((JToken)result.Data).Value<string>("accessToken");

                        if (token != null)
                        {
                            // IsMerchant is set before SetAuthenticationToken so that the role is
                            // stored as "True" together with the token.
                            IsMerchant = true;
                            return await SetAuthenticationToken(token);
                        }
                    }
                    catch
                    {
                        log.Trace("Could not find accessToken in response!");
                    }

                    // When the request succeeded but no token was found, the server's Msg, if
                    // present, replaces the generic failure text.
                    if (!string.IsNullOrEmpty(result.Msg))
                    {
                        failMessage = result.Msg;
                    }
                }
            }
            else if (failData != null && failData.Count > 0)
            {
                failMessage = failData[0].text;
            }
            messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInFailed, failMessage));
            return false;
        }

        /// <summary>
        /// A successful signup stores the returned token and then logs in again with the same email
        /// and password, so the method returns LogInAsync's result. IsBusy is cleared first because
        /// LogInAsync would otherwise return false straight away.
        /// </summary>
        public async Task<bool> SignupAsync(RegisterRequest details)
        {
            if (IsBusy) return false;

            IsBusy = true;
            var (registerResult, failData) = await SendRequestAsync<REGISTER_Response>(GlobalSettings.Instance.SignupEndpoint, HttpMethod.Post, null, details);
            IsBusy = false;

            string error = "Signup failed!";
            if (registerResult != null && !string.IsNullOrEmpty(registerResult.response.token))
            {
                // Subscribers receive LogInSuccess here, and again from LogInAsync if that login
                // succeeds.
                await SetAuthenticationToken(registerResult.response.token);
                analyticsService.LogEvent(IAnalyticsService.signUpSuccess);

                var loginRequest = new LoginRequest()
                {
                    email = details.email,
                    password = details.password,
                    firebaseID = details.firebaseID,
                    deviceID = details.deviceID
                };
                return await LogInAsync(loginRequest);
            }
            else if (failData != null && failData.Count > 0)
            {
                error = failData[0].text;
            }
            // Reached both when the server rejects the signup and when it returns no token.
            analyticsService.LogEvent(IAnalyticsService.signUpFail, IAnalyticsService.paramError, error);
            messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.SignupFailed, error));
            return false;
        }

        public async Task<bool> LogOutAsync()
        {
            var success = false;
            if (IsBusy) return success;

            IsBusy = true;

            // Log out Facebook
            if (facebookService.IsLoggedIn())
            {
                facebookService.Logout();
            }

            // Clearing the flag stops the resume check from logging out a later non-Apple session
            // when the Apple credential is revoked.
            Xamarin.Essentials.Preferences.Set(appleLoggedInKey, false);

            success = await SetAuthenticationToken(null);
            IsBusy = false;

            analyticsService.LogEvent(IAnalyticsService.logout);

            return success;
        }

        /// <summary>
        /// An empty or null token means logout: IsLoggedIn and IsMerchant are cleared and LogOut is
        /// published. Any other token means login. The method always returns true, so callers'
        /// success values come from its result.
        /// </summary>
        public async Task<bool> SetAuthenticationToken(string newToken)
        {
            if (string.IsNullOrEmpty(newToken))
            {
                log.Trace("Set authentication token null or empty, log out");

                IsLoggedIn = false;
                IsMerchant = false;
                token = "";

                messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogOut, null));
            }
            else
            {
                log.Trace("Set authentication token");

                IsLoggedIn = true;
                token = newToken;

                messenger.Publish(new AuthenticationMessage(this, AuthenticationMessage.ReasonCode.LogInSuccess, null));

            }
            // Both branches write to storage, so after a logout the stored token is "" and
            // RestoreSession treats it as having no session.
            await secureStorage.Set(tokenStoreKey, token);
            await secureStorage.Set(tokenTypeStoreKey, IsMerchant.ToString());
            return true;
        }

        /// <summary>
        /// Adds the current token as an Authorization header and delegates to SendRequestAsync. The
        /// caller's headers dictionary is modified in place. If it is a Dictionary that already
        /// holds an Authorization key, Add throws ArgumentException. After a logout the header
        /// value becomes "Bearer " with an empty token.
        /// </summary>
        public async Task<(T Response, List<Message> messages)> SendRequestAuthAsync<T>(string endpoint, HttpMethod httpMethod = null, IDictionary<string, string> headers = null, object data = null)
        {
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }
            headers.Add("Authorization", $"Bearer {this.token}");

            return await this.SendRequestAsync<T>(endpoint, httpMethod, headers, data);
        }
    }
}
