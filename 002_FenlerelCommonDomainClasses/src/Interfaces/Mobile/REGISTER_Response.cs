/*
 * Registration reply in the wrapper pattern; like the login body it returns a token and a polling
 * period, along with Message notices.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class REGISTER_Response : ITorvoraAPiResponse
    {
        public REGISTER_Response_Response response { get; set; }
    }

    public class REGISTER_Response_Response : BaseResponse
    {
        public REGISTER_Response_Response() { }
        public REGISTER_Response_Response(int Success) : base(Success) { }

        public List<Message> messages { get; set; }

        public string token { get; set; }

        public int polling_period { get; set; }
    }
}
