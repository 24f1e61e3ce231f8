/*
 * PIN check reply in the wrapper pattern; the body adds nothing beyond BaseResponse.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PIN_CHECK_Response : ITorvoraAPiResponse
    {
        public PIN_CHECK_Response_Response response { get; set; }
    }

    public class PIN_CHECK_Response_Response : BaseResponse
    {
        public PIN_CHECK_Response_Response() { }
        public PIN_CHECK_Response_Response(int Success) : base(Success) { }
    }
}
