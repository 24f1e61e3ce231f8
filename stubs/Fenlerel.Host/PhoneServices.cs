// Stand-ins for the platform services only a phone has, which the app declares and a platform project would implement:
// analytics (events written to the console and kept for tests) and Sign in with Apple (unavailable unless the
// STUB_APPLE_SIGNIN setting holds "userId|email|name", the account the sign-in sheet then hands over).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Host
{
    public class AnalyticsService : IAnalyticsService
    {
        public static List<string> Events { get; } = new List<string>();

        public void LogEvent(string eventId) => LogEvent(eventId, new Dictionary<string, string>());

        public void LogEvent(string eventId, string paramName, string value) =>
            LogEvent(eventId, new Dictionary<string, string> { [paramName] = value });

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            lock (Events)
                Events.Add(eventId);
            Console.WriteLine("Analytics: " + eventId + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }

        public void SetUserId(string userId) => Console.WriteLine("Analytics user: " + userId);
    }

    public class AppleSignInService : IAppleSignInService
    {
        static string[] Account => Environment.GetEnvironmentVariable("STUB_APPLE_SIGNIN")?.Split('|');

        public bool IsAvailable => Account != null;

        public Task<AppleSignInCredentialState> GetCredentialState(string userId) =>
            Task.FromResult(Account?[0] == userId ? AppleSignInCredentialState.Authorized : AppleSignInCredentialState.NotFound);

        public Task<AppleAccount> SignInAsync()
        {
            var account = Account;
            return Task.FromResult(account == null ? null : new AppleAccount
            {
                UserId = account[0],
                Email = account.ElementAtOrDefault(1),
                Name = account.ElementAtOrDefault(2),
                Token = Guid.NewGuid().ToString(),
                RealUserStatus = "likelyReal"
            });
        }
    }
}
