/*
 * Unread message and news values in two shapes, both held as strings. InfoPollResponse maps them
 * with JsonProperty fields. INFO_POLL_Response wraps INFO_POLL_Response_Response, whose property
 * names already match the JSON keys.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class InfoPollResponse : BaseResponse
    {
        [JsonProperty("unread_messages")]
        public string UnreadMessages;

        [JsonProperty("unread_news")]
        public string UnreadNews;
    }

    public class INFO_POLL_Response : ITorvoraAPiResponse
    {
        public INFO_POLL_Response_Response response { get; set; }
    }

    public class INFO_POLL_Response_Response : BaseResponse
    {
        public INFO_POLL_Response_Response() { }
        public INFO_POLL_Response_Response(int Success) : base(Success) { }

        public string unread_messages { get; set; }
        public string unread_news { get; set; }
    }
}
