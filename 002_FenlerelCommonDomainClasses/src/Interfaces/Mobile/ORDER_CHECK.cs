/*
 * Pre-order check reply: ORDER_CHECK is the body and ORDER_CHECK_Response nests it under response.
 * The body groups fee settings, whether ordering is allowed, deductions, service charge settings,
 * location selection prompts, a debit card title and text, three int switches for cash, card and
 * app payments, and the card chosen for payment. Most values, including amounts and allow_order,
 * are typed as strings rather than numbers or booleans.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class ORDER_CHECK : BaseResponse
    {
        public ORDER_CHECK() { }
        public ORDER_CHECK(int Success) : base(Success) { }

        public string idq_fee { get; set; }
        /// <summary>
        /// A list of strings, the only collection in the body.
        /// </summary>
        public List<String> idq_fee_exempt { get; set; }
        public string idq_fee_text { get; set; }
        public string allow_order { get; set; }
        public string allow_order_text { get; set; }
        public string deductions { get; set; }
        public string deductions_text { get; set; }
        public string service_type { get; set; }
        public string service_charge_text { get; set; }
        /// <summary>
        /// Default, minimum, increments and condition are all strings, so any arithmetic on them
        /// needs parsing first.
        /// </summary>
        public string service_charge_default { get; set; }
        public string service_charge_minimum { get; set; }
        public string service_charge_increments { get; set; }
        public string service_charge_condition { get; set; }
        public string collection_question { get; set; }
        public string location_select_text { get; set; }
        public string location_select_button_text { get; set; }
        public string location_select_type { get; set; }
        public string location_select_comment { get; set; }
        public string gc_debitcard_title { get; set; }
        public string gc_debitcard_text { get; set; }
        public int cash_payments { get; set; }
        public int card_payments { get; set; }
        public int app_payments { get; set; }
        public string payments_explanation_text { get; set; }
        /// <summary>
        /// Card identifier as a Guid, sent alongside its display name below.
        /// </summary>
        public Guid payment_card_id { get; set; }
        public string payment_card_name { get; set; }
    }

    public class ORDER_CHECK_Response : ITorvoraAPiResponse
    {
        public ORDER_CHECK response { get; set; }
    }
}
