/*
 * Favourite card reply in the wrapper pattern; its body has only the two constructors and adds no
 * fields to BaseResponse.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class PAYMENT_CARD_FAVOURITE_Response : ITorvoraAPiResponse
    {
        public PAYMENT_CARD_FAVOURITE_Response_Response response { get; set; }
    }

    public class PAYMENT_CARD_FAVOURITE_Response_Response : BaseResponse
    {
        public PAYMENT_CARD_FAVOURITE_Response_Response() { }
        public PAYMENT_CARD_FAVOURITE_Response_Response(int Success) : base(Success) { }
    }
}
