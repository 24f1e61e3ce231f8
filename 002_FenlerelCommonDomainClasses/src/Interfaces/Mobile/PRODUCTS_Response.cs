/*
 * Product listing reply: the wrapper nests a body holding APIProduct entries, and each product
 * lists its APISize choices, so prices live on sizes rather than on products. Each size carries a
 * decimal price, a currency string and display texts with a colour field.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class PRODUCTS_Response : ITorvoraAPiResponse
    {
        public PRODUCTS_Response_Response response { get; set; }
    }

    public class PRODUCTS_Response_Response : BaseResponse
    {
        public PRODUCTS_Response_Response() { }
        public PRODUCTS_Response_Response(int Success) : base(Success) { }

        public List<APIProduct> products { get; set; }
    }

    public class APISize
    {
        public int sequence { get; set; }
        public Guid size_id { get; set; }
        public string size_text { get; set; }
        /// <summary>
        /// A decimal price whose currency is given separately in size_price_ccy; the two must be
        /// read together.
        /// </summary>
        public decimal size_price { get; set; }
        public string size_price_ccy { get; set; }
        public string size_quick_text { get; set; }
        public string size_additional_data { get; set; }
        public string size_additional_data_colour { get; set; }
    }

    public class APIProduct
    {
        public int sequence { get; set; }
        public Guid product_id { get; set; }
        public Guid product_by_venue_id { get; set; }
        public string product_type { get; set; }
        public string image { get; set; }
        public string product_text { get; set; }
        public string quick_text { get; set; }
        /// <summary>
        /// A string, not a number.
        /// </summary>
        public string quantity_select { get; set; }
        public string additional_data { get; set; }
        public string additional_data_colour { get; set; }
        public List<APISize> sizes { get; set; }
    }
}
