/*
 * Exposes the device's push notification token as a read-only string.
 */
namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IPushNotificationService
    {
        string NotificationToken { get; }

    }
}
