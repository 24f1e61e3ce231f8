/*
 * PIN set reply in the wrapper pattern; the body adds no fields of its own.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PIN_SET_Response : ITorvoraAPiResponse
    {
        public PIN_SET_Response_Response response { get; set; }
    }

    public class PIN_SET_Response_Response : BaseResponse
    {
        public PIN_SET_Response_Response() { }
        public PIN_SET_Response_Response(int Success) : base(Success) { }
    }
}
