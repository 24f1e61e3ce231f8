/*
 * Tracks soft keyboard visibility and rebroadcasts each change over the MvvmCross messenger, so
 * subscribers receive a KeyboardMessage with a show or hide reason code.
 */
using MvvmCross.Plugin.Messenger;
using Messaging = Fenlerel.Mobile.v2.Models;
using Xamarin.KeyboardHelper;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public class KeyboardService : IKeyboardService
	{
		public bool IsVisible { get; private set; }

		private readonly IMvxMessenger messenger;

		public KeyboardService(IMvxMessenger messenger)
		{
			this.messenger = messenger;
            SoftKeyboard.Current.VisibilityChanged += Current_VisibilityChanged;
		}

        /// <summary>
        /// IsVisible is set before the message is published, so a subscriber that reads it while
        /// handling the message sees the new state.
        /// </summary>
        private void Current_VisibilityChanged(SoftKeyboardEventArgs e)
        {
            if (e.IsVisible)
            {
                IsVisible = true;
                this.messenger.Publish(new Messaging.KeyboardMessage(this, Messaging.KeyboardMessage.ReasonCode.KeyboardShow));
            }
            else
            {
                IsVisible = false;
                this.messenger.Publish(new Messaging.KeyboardMessage(this, Messaging.KeyboardMessage.ReasonCode.KeyboardHide));
            }
        }
    }
}
