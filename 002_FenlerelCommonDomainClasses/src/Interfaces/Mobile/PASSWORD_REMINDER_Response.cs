/*
 * Password reminder reply in the wrapper pattern; the body adds a list of Message notices to the
 * BaseResponse members and can be built with or without a Success value.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PASSWORD_REMINDER_Response : ITorvoraAPiResponse
    {
        public PASSWORD_REMINDER_Response_Response response { get; set; }
    }

    public class PASSWORD_REMINDER_Response_Response : BaseResponse
    {
        public PASSWORD_REMINDER_Response_Response() { }
        public PASSWORD_REMINDER_Response_Response(int Success) : base(Success) { }

        public List<Message> messages { get; set; }
    }
}
