/*
 * Full message reply. Unlike the list reply, which nests a _Response_Response type, this wrapper
 * holds CustomerMessageDetails directly: a BaseResponse subclass carrying type, sender, subject,
 * content, attachment image and video, a linked order id, date text and an int allow_response.
 */
using Newtonsoft.Json;
using System;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class MESSAGE_DETAILS_Response : ITorvoraAPiResponse
    {
        public CustomerMessageDetails response { get; set; }
    }

    public class CustomerMessageDetails : BaseResponse
    {
        public CustomerMessageDetails() { }
        public CustomerMessageDetails(int Success) : base(Success) { }

        public string message_type { get; set; }
        public string sender_text { get; set; }
        public int sender_id { get; set; }
        public string image { get; set; }
        public string subject { get; set; }
        public string content { get; set; }
        public string attachment_image { get; set; }
        public string attachment_video { get; set; }
        /// <summary>
        /// A non-nullable Guid, so it is always written when the object is serialized.
        /// </summary>
        public Guid order_id { get; set; }
        public string message_date_time { get; set; }
        public int allow_response { get; set; }
    }
}
