/*
 * Order submission reply: the wrapper nests ORDER_Response, which adds detail and confirmation
 * texts, an order reference, an order id and a decimal amount to the base fields.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class ORDER_SUBMIT_Response : ITorvoraAPiResponse
    {
        public ORDER_Response response { get; set; }
    }

    /// <summary>
    /// success here reads and writes BaseResponse's Success, the one JSON "success" field.
    /// </summary>
    public class ORDER_Response : BaseResponse
    {
        public ORDER_Response() { }
        public ORDER_Response(int Success): base(Success) { }

        public int success { get => Success; set => Success = value; }
        public string order_details_text { get; set; }
        public string order_ref { get; set; }
        public string order_confirmation_text { get; set; }
        /// <summary>
        /// order_id is a string here, while most other replies hold ids as Guid.
        /// </summary>
        public string order_id { get; set; }
        public decimal order_amount { get; set; }
    }
}
