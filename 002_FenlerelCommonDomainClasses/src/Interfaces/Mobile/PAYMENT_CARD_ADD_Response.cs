/*
 * Card add reply in the wrapper pattern. The body redeclares success, language, locale and
 * text_localisation as pass-through properties onto BaseResponse's Success, Language, Locale and
 * TextLocalisation, so reading or writing either name touches the same stored value.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System;
    using System.Collections.Generic;

    public class PAYMENT_CARD_ADD_Response : ITorvoraAPiResponse
    {
        public PAYMENT_CARD_ADD_Response_Response response { get; set; }
    }

    public class PAYMENT_CARD_ADD_Response_Response : BaseResponse
    {
        public PAYMENT_CARD_ADD_Response_Response() { }
        public PAYMENT_CARD_ADD_Response_Response(int Success) : base(Success) { }

        public int success { get => Success; set => Success = value; }
        public string language { get => Language; set => Language = value; }
        public string locale { get => Locale; set => Locale = value; }
        public string text_localisation { get => TextLocalisation; set => TextLocalisation = value; }
        public int set_pin { get; set; }
        public Guid PaymentCardsEntityID { get; set; }
        public List<Message> messages { get; set; }
    }
}
