/*
 * Messenger message carrying a scanned code string, stored as given; ScannedCode is its only
 * reason.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class ScannerMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }
        public string Code { get; private set; }

        public ScannerMessage(object sender, ReasonCode reason, string code) : base(sender)
        {
            Reason = reason;
            Code = code;
        }

        public enum ReasonCode
        {
            ScannedCode
        }
    }
}
