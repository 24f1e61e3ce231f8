// Stand-in for Plugin.FirebasePushNotification (not served here): the interface, delegates and event arguments
// PushNotificationService.cs uses (each declared once, here in .Abstractions).
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification.Abstractions
{
    /// <summary>
    /// Only the token, its refresh event and three notification events are declared here; the
    /// library's interface also has topic subscription and registration members.
    /// </summary>
    public interface IFirebasePushNotification
    {
        string Token { get; }

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public IDictionary<string, object> Data { get; }
    }
}
