/*
 * Contract over the Facebook client plugin: fetch user data, read the access token and its expiry,
 * check login state, and log out.
 */
using System;
using System.Threading.Tasks;
using Plugin.FacebookClient;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IFacebookService
    {
        Task<FacebookResponse<string>> RequestUserDataAsync();
        string GetAccessToken();
        DateTime GetExpiryTime();
        bool IsLoggedIn();
        void Logout();
    }
}
