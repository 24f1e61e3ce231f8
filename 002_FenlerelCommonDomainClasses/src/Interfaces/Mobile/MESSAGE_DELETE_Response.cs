/*
 * Delete reply in the wrapper pattern; the body adds nothing, so only the BaseResponse members are
 * sent.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class MESSAGE_DELETE_Response : ITorvoraAPiResponse
    {
        public MESSAGE_DELETE_Response_Response response { get; set; }
    }

    public class MESSAGE_DELETE_Response_Response : BaseResponse
    {
        public MESSAGE_DELETE_Response_Response() { }
        public MESSAGE_DELETE_Response_Response(int Success) : base(Success) { }
    }
}
