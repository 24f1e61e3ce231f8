/*
 * Security code reply in the wrapper pattern; the body adds a list of Message notices to the
 * BaseResponse members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class SecurityCodeResponse : ITorvoraAPiResponse
    {
        public SecurityCodeResponse_Response response { get; set; }
    }

    public class SecurityCodeResponse_Response : BaseResponse
    {
        public SecurityCodeResponse_Response() { }
        public SecurityCodeResponse_Response(int Success) : base(Success) { }

        public List<Message> messages { get; set; }
    }
}
