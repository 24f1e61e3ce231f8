/*
 * Bridges the Firebase push notification plugin to the app's messenger. The constructor reads the
 * current token and subscribes to the token refresh, received, opened and action events. Received
 * and opened notifications are both published as NewMessage with their data. A refreshed token is
 * stored in NotificationToken and published as NewToken, while actions are only traced.
 */
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class PushNotificationService : IPushNotificationService
	{
        public string NotificationToken { get; private set; }

		private readonly IMvxMessenger messenger;
		private readonly IMvxLog log;

		public PushNotificationService(IMvxMessenger messenger, IMvxLogProvider logProvider)
		{
			this.messenger = messenger;
			log = logProvider.GetLogFor<PushNotificationService>();

			// The token is read once here; after that it changes only through OnTokenRefresh.
			NotificationToken = CrossFirebasePushNotification.Current.Token;

			CrossFirebasePushNotification.Current.OnTokenRefresh += OnTokenRefresh;
			CrossFirebasePushNotification.Current.OnNotificationReceived += OnNotificationReceived;
			CrossFirebasePushNotification.Current.OnNotificationOpened += OnNotificationOpened;
			CrossFirebasePushNotification.Current.OnNotificationAction += OnNotificationAction;
		}

		private void OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
		{
			log.Trace($"OnNotificationAction: {e.Data.Count}");
        }

		private void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
		{
			log.Trace($"OnNotificationOpened: {e.Data.Count}");

			// Published with the same reason code as a received notification, so subscribers see
			// both cases as one kind of message.
			messenger.Publish(new PushNotificationMessage(this, PushNotificationMessage.ReasonCode.NewMessage, e.Data));
		}

		private void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
		{
			log.Trace($"OnNotificationReceived: {e.Data.Count}");

			messenger.Publish(new PushNotificationMessage(this, PushNotificationMessage.ReasonCode.NewMessage, e.Data));
		}

		private void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
		{
			log.Trace($"OnTokenRefresh: {e.Token}");

            // The property is updated before publishing, so subscribers that read
            // NotificationToken get the new value.
            NotificationToken = e.Token;
			messenger.Publish(new PushNotificationMessage(this, PushNotificationMessage.ReasonCode.NewToken, e.Token));
        }
    }
}
