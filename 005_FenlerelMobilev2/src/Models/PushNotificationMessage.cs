/*
 * Messenger message for push notification events, either NewToken or NewMessage, carrying an Info
 * string or a Data dictionary.
 */
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class PushNotificationMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }
        public string Info { get; private set; }

        public IDictionary<string, object> Data { get; private set; }

        /// <summary>
        /// The string form leaves Data null.
        /// </summary>
        public PushNotificationMessage(object sender, ReasonCode reason, string info) : base(sender)
        {
            Reason = reason;
            Info = info;
        }

        /// <summary>
        /// The dictionary form sets Info to an empty string rather than leaving it null.
        /// </summary>
        public PushNotificationMessage(object sender, ReasonCode reason, IDictionary<string, object> data) : base(
            sender)
        {
            Reason = reason;
            Info = "";
            Data = data;
        }

        public enum ReasonCode
        {
            NewToken,
            NewMessage
        }
    }
}
