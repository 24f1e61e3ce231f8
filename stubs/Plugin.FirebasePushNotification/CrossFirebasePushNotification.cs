// Stand-in for Plugin.FirebasePushNotification (not served here): a push stand-in. Token is the setting
// STUB_PUSH_TOKEN (default null), read at each use; the host or a test raises the events through the public
// Raise... methods of FirebasePushNotificationImplementation (cast CrossFirebasePushNotification.Current to it).
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        static readonly FirebasePushNotificationImplementation implementation = new FirebasePushNotificationImplementation();

        public static IFirebasePushNotification Current => implementation;
    }

    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        const string TokenSetting = "STUB_PUSH_TOKEN";

        public string Token
        {
            get
            {
                var token = System.Environment.GetEnvironmentVariable(TokenSetting);
                return string.IsNullOrEmpty(token) ? null : token;
            }
        }

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;

        /// <summary>
        /// Drops every handler, as a new app process starts with none (the host starts the app again in one process).
        /// </summary>
        public void Reset()
        {
            OnTokenRefresh = null;
            OnNotificationReceived = null;
            OnNotificationOpened = null;
            OnNotificationAction = null;
        }

        /// <summary>
        /// Raises OnTokenRefresh with the new token. Token keeps reading STUB_PUSH_TOKEN, so set it as well when
        /// Token should give the new value.
        /// </summary>
        public void RaiseTokenRefresh(string token)
        {
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        /// <summary>
        /// Raises OnNotificationReceived, as for a message arriving while the app runs (keys such as title, body,
        /// orderEntityID).
        /// </summary>
        public void RaiseNotificationReceived(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        /// <summary>
        /// Raises OnNotificationOpened, as for the user tapping a notification.
        /// </summary>
        public void RaiseNotificationOpened(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }

        /// <summary>
        /// Raises OnNotificationAction, as for the user choosing an action of a notification.
        /// </summary>
        public void RaiseNotificationAction(IDictionary<string, object> data)
        {
            OnNotificationAction?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }
}
