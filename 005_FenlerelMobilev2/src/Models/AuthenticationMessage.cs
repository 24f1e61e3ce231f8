/*
 * Messenger payload announcing an authentication outcome: the sender, a ReasonCode covering login,
 * logout, signup and security-code results, and optional Info text, with both values set only
 * through the constructor.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class AuthenticationMessage : MvxMessage
    {
        public enum ReasonCode
        {
            LogInSuccess,
            LogInFailed,
            LogOut,
            SignupSuccess,
            SignupFailed,
            SecurityCodeSuccess,
        }
        public AuthenticationMessage(object sender, ReasonCode code, string info = null)
            : base(sender)
        {
            Reason = code;
            Info = info;
        }

        public ReasonCode Reason { get; private set; }
        public string Info { get; private set; }
    }
}
