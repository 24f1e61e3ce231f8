/*
 * Contract for every way a user session starts or ends: password, merchant, Facebook, Apple and
 * Google log-ins, sign-up, logout, session restore, and token replacement. It also offers a
 * generic authenticated request helper. IsLoggedIn and IsMerchant expose the resulting session
 * state. The Apple and Google availability flags let callers decide whether those options can be
 * offered.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IAuthenticationService
    {
        bool IsLoggedIn { get; }
        bool IsMerchant { get; }

        bool IsAppleSignInAvailable { get; }
        bool IsGoogleSignInAvailable { get; }

        Task<bool> LogInAsync(LoginRequest credentials);

        Task<bool> LogInMerchantAsync(User credentials);

        Task<bool> LogOutAsync();

        Task<bool> LogInWithFacebookAsync();

        Task<bool> LogInWithAppleAsync();

        Task<bool> LogInWithGoogleAsync();

        Task<bool> SignupAsync(RegisterRequest details);

        Task<bool> SetAuthenticationToken(string newToken);

        Task<bool> RestoreSession();

        Task CheckAuthenticationOnResume();

        /// <summary>
        /// Returns the typed response together with a list of messages as a tuple. The HTTP method,
        /// headers and body are optional and default to null.
        /// </summary>
        Task<(T Response, List<Message> messages)> SendRequestAuthAsync<T>(
            string endpoint,
            HttpMethod httpMethod = null,
            IDictionary<string, string> headers = null,
            Object data = null);
    }
}
