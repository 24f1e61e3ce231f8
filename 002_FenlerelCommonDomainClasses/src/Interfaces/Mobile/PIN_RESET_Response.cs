/*
 * PIN reset reply in the wrapper pattern; the body adds a list of Message notices to the
 * BaseResponse members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PIN_RESET_Response : ITorvoraAPiResponse
    {
        public PIN_RESET_Response_Response response { get; set; }
    }

    public class PIN_RESET_Response_Response : BaseResponse
    {
        public PIN_RESET_Response_Response() { }
        public PIN_RESET_Response_Response(int Success) : base(Success) { }

        public List<Message> messages { get; set; }
    }
}
