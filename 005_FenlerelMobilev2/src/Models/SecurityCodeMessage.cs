using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    /// <summary>
    /// SecurityNumber is meaningful for an entered code; the other reasons may carry any value.
    /// </summary>
    public class SecurityCodeMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }
        public int SecurityNumber { get; private set; }

        public SecurityCodeMessage(object sender, ReasonCode code, int securityNumber) : base(sender)
        {
            Reason = code;
            SecurityNumber = securityNumber;
        }

        public enum ReasonCode
        {
            //Code was entered contains the security number
            SecurityCodeEntered,
            //User exited the security page
            SecurityCodeCancelled,
            //Security code has changed, but they didn't do it manually
            SecurityCodeChanged,
            //When performing a password reset, use this code to direct them to the reset code page
            PasswordResetCodeAccepted,
        }
    }
}
