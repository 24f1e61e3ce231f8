/*
 * Saved card list reply: the wrapper nests a body with Card entries, each an id, nickname, type
 * string and int default marker, plus int for_ordering and pin_set values.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System;
    using System.Collections.Generic;

    public class PAYMENT_CARDS_LIST_Response : ITorvoraAPiResponse
    {
        public PAYMENT_CARDS_LIST_Response_Response response { get; set; }
    }

    public class Card
    {
        public Guid card_id { get; set; }
        public string card_nickname { get; set; }
        /// <summary>
        /// A free string, not the CardType enum, so any text can appear.
        /// </summary>
        public string card_type { get; set; }
        public int is_default { get; set; }
    }

    public class PAYMENT_CARDS_LIST_Response_Response : BaseResponse
    {
        public PAYMENT_CARDS_LIST_Response_Response() { }
        public PAYMENT_CARDS_LIST_Response_Response(int Success) : base(Success) { }

        public int for_ordering { get; set; }
        public List<Card> cards { get; set; }
        public int pin_set { get; set; }
    }
}
