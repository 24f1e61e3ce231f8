using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    /// <summary>
    /// Tells subscribers that the app started, went to sleep or resumed.
    /// </summary>
    public class LifecycleMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }

        public LifecycleMessage(object sender, ReasonCode reason) : base(sender)
        {
            Reason = reason;
        }

        public enum ReasonCode
        {
            Start,
            Sleep,
            Resume
        }
    }
}
