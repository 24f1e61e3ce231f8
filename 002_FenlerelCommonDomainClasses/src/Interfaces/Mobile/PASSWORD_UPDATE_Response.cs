/*
 * Password update reply in the wrapper pattern; its body adds a list of Message notices to the
 * BaseResponse members.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PASSWORD_UPDATE_Response : ITorvoraAPiResponse
    {
        public PASSWORD_UPDATE_Response_Response response { get; set; }
    }

    public class PASSWORD_UPDATE_Response_Response : BaseResponse
    {
        public PASSWORD_UPDATE_Response_Response() { }
        public PASSWORD_UPDATE_Response_Response(int Success) : base(Success) { }

        public List<Message> messages { get; set; }
    }
}
