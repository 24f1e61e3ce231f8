/*
 * Message types for the mobile API. Message is a short notice with text, type and display method,
 * reused by the login, register, password, PIN, card add and security code replies. The list reply
 * wraps CustomerMessage summaries, each with an id, sender, subject, image and an int read marker.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System;
    using System.Collections.Generic;

    public class Message
    {
        public string text { get; set; }
        public string type { get; set; }
        public string display_method { get; set; }
    }

    public class MESSAGES_LIST_Response : ITorvoraAPiResponse
    {
        public MESSAGES_LIST_Response_Response response { get; set; }
    }

    public class MESSAGES_LIST_Response_Response : BaseResponse
    {
        public MESSAGES_LIST_Response_Response() { }
        public MESSAGES_LIST_Response_Response(int Success) : base(Success) { }

        public List<CustomerMessage> customer_messages { get; set; }
    }

    public class CustomerMessage
    {
        public int sequence { get; set; }
        public Guid message_id { get; set; }
        public string sender_text { get; set; }
        public string subject { get; set; }
        public string image { get; set; }
        /// <summary>
        /// Held as a string rather than a DateTime, so no date parsing happens on deserialization.
        /// </summary>
        public string message_date_time { get; set; }
        public int is_read { get; set; }
    }
}
