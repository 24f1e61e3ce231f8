/*
 * Data-transfer shapes for the mobile API, serialized with Newtonsoft.Json. Most reply bodies
 * derive from BaseResponse, which carries a success code plus language, locale and text-direction
 * settings filled in by its constructors. The wrappers implementing ITorvoraAPiResponse hold one
 * body under a property named response, so the JSON nests that body one level down. Error replies
 * are built by passing a message to ERROR_Response, which sets success to -1 and adds the message.
 * Country, Favourite, AppProduct and the autocomplete types are plain items held in lists or read
 * from JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{    
    /// <summary>
    /// Carries the two consent flags as booleans, while GetConsentResponse carries the same two
    /// names as strings.
    /// </summary>
    public class AcceptConsentResponse : BaseResponse
    {    
        public bool Terms { get; set; }
        public bool Marketing { get; set; }
        public Guid terminalEntityID { get; set; }
    }

    /// <summary>
    /// Wrapper with no constructor of its own, so response stays null until a caller assigns it.
    /// </summary>
    public class AddCookieResponse : ITorvoraAPiResponse
    {
        public CookieResponse response { get; set; }
    }

    public class CookieResponse : BaseResponse
    {
        public CookieResponse()
            : base()
        {
        }

        /// <summary>
        /// Passes the caller's success code through to BaseResponse and keeps the default language,
        /// locale and text direction.
        /// </summary>
        public CookieResponse(Int32 Success)
            : base(Success)
        {
        }


        /// <summary>
        /// Lower-case view of the inherited Success field, so reading or writing either name
        /// changes the same value.
        /// </summary>
        public Int32 success { get => Success; set => Success = value; }

        public List<Message> messages { get; set; }
    }

    public class AllTagsResponse : BaseResponse
    {
        public Guid TagEntityID { get; set; }

        public string Tag { get; set; }

        public Int32 VenueCount { get; set; }

        public Guid VenueEntityID { get; set; }
    }
    public class AppProduct
    {
        public Guid product_id { get; set; }
        public Guid size_id { get; set; }

        public double price { get; set; }

        public string price_ccy { get; set; }
        public Int32 quantity { get; set; }
    }

    /// <summary>
    /// Common header for reply bodies. Its four members are public fields rather than properties,
    /// and JsonProperty maps each one to a lower-case JSON name.
    /// </summary>
    public class BaseResponse
    {
        [JsonProperty("success")]
        public Int32 Success;

        [JsonProperty("language")]
        public string Language;

        [JsonProperty("locale")]
        public string Locale;

        [JsonProperty("text_localisation")]
        public string TextLocalisation;


        /// <summary>
        /// Default header with success code 1, language en, locale en_GB and left-to-right text;
        /// subclasses reach it through base().
        /// </summary>
        public BaseResponse()
        {
            Success = 1;
            Language = "en";
            Locale = "en_GB";
            TextLocalisation = "LTR";
        }

        /// <summary>
        /// Uses the same defaults but takes the success code from the caller; the error bodies
        /// below pass -1 here.
        /// </summary>
        public BaseResponse(Int32 p_Success)
        {
            Success = p_Success;
            Language = "en";
            Locale = "en_GB";
            TextLocalisation = "LTR";
        }

        /// <summary>
        /// Sets every header field from the arguments with no fallback, so a null argument stays
        /// null.
        /// </summary>
        public BaseResponse(Int32 p_Success, string p_Language, string p_Locale, string p_TextLocalisation)
        {
            Success = p_Success;
            Language = p_Language;
            Locale = p_Locale;
            TextLocalisation = p_TextLocalisation;
        }
    }

    public class BASKET_CHECK_Response : ITorvoraAPiResponse
    {
        public BASKET_CHECK_Response_Response response { get; set; }
    }

    /// <summary>
    /// Basket check body; deductions and its display text are both kept as strings, not numbers.
    /// </summary>
    public class BASKET_CHECK_Response_Response : BaseResponse
    {
        public BASKET_CHECK_Response_Response() : base()
        {

        }
        public BASKET_CHECK_Response_Response(Int32 Success) : base(Success)
        {
        }
        public string deductions { get; set; }

        public string deductions_text { get; set; }
    }
    public class CategoriesResponse : BaseResponse
    {
        public Guid CategoryEntityID { get; set; }

        public string Name { get; set; }

        public string Thumbnail { get; set; }
    }

    public class COUNTRIES_Response : ITorvoraAPiResponse
    {
        public COUNTRIES_Response_Response response { get; set; }
    }

    /// <summary>
    /// Country list body; countries is not created by either constructor, so it stays null until
    /// assigned.
    /// </summary>
    public class COUNTRIES_Response_Response : BaseResponse
    {
        public COUNTRIES_Response_Response() : base()
        {
        }

        public COUNTRIES_Response_Response(Int32 Success) : base(Success)
        {
        }
        /// <summary>
        /// Default labels for territory and postal-code fields; each Country entry can carry its
        /// own labels as well.
        /// </summary>
        public string default_teritories_name { get; set; }
        public string default_postal_code_name { get; set; }
        public List<Country> countries { get; set; }


    }
    public class Country
    {
        public string name { get; set; }
        public string iso_code { get; set; }
        public string territories_name { get; set; }
        public string postal_code_name { get; set; }
    }

    public class CUSTOMER_DETAIL_Response : ITorvoraAPiResponse
    {
        public CUSTOMER_DETAIL response { get; set; }
    }

    /// <summary>
    /// Error wrapper. The parameterless constructor leaves response null, while the string
    /// constructor fills it with a failing body.
    /// </summary>
    public class ERROR_Response : ITorvoraAPiResponse
    {
        public ERROR_Response()
        {

        }
        public ERROR_Response(string ErrorMessage)
        {
            response = new ERROR_Response_Response(ErrorMessage);
        }

        public ERROR_Response_Response response { get; set; }
    }

    public class ERROR_Response_Response : BaseResponse
    {
        public ERROR_Response_Response() : base(-1)
        {
        }

        /// <summary>
        /// Gets success -1 through base(-1), then creates messages holding a single entry with
        /// ErrorMessage as its text and the display method and type codes as written. The
        /// parameterless constructor above leaves messages null.
        /// </summary>
        public ERROR_Response_Response(string ErrorMessage) : base(-1)
        {
            messages = new List<Message>();
            messages.Add(new Message { display_method = "A", text = ErrorMessage, type = "E" });
        }

        /// <summary>
        /// Same shared view of Success as in CookieResponse.
        /// </summary>
        public Int32 success { get => Success; set => Success = value; }

        public List<Message> messages { get; set; }
    }

    /// <summary>
    /// Event details returned to the app; because it inherits the BaseResponse header, the default
    /// constructor gives it success 1.
    /// </summary>
    public class EventResponse : BaseResponse
    {
        public Guid EventEntityID { get; set; }

        public Guid VenueEntityID { get; set; }

        public string Name { get; set; }

        public string Image { get; set; }

        public int TerminalCount { get; set; }

        /// <summary>
        /// Exposes a terminal entity from the DataEntities namespace directly, not a mobile model.
        /// </summary>
        public virtual Fenlerel.Common.DataEntities.TerminalEntity Terminal { get; set; }

        public System.DateTime? PreOrdersStartDate { get; set; }

        public System.DateTime? PreOrdersEndDate { get; set; }

        public int PreOrdersTimeInterval { get; set; }

        public Guid? DeliverySeatEntityID { get; set; }

        public string NotesDescriptor { get; set; }
        public bool NotesMandatory { get; set; }
        public virtual ICollection<ScheduleInstance> ScheduleInstances { get; set; }

        /// <summary>
        /// The members from here down are marked Obsolete, so any use is flagged as a warning at
        /// build time; their messages name the scheduler and pre-order throttling instead.
        /// </summary>
        [Obsolete("Deprecated, events now use scheduler")]
        public System.DateTime EventDate { get; set; }

        [Obsolete("Deprecated, events now use scheduler")]
        public System.DateTime EventEndDate { get; set; }

        [Obsolete("Deprecated, events now use scheduler")]
        public Nullable<System.DateTime> PreOrdersStartTime { get; set; }

        [Obsolete("Deprecated, events now use scheduler")]
        public Nullable<System.DateTime> PreOrdersEndTime { get; set; }

        [Obsolete("Deprecated, seating uses pre-order throttling")]
        public int OrdersTimeInterval { get; set; }

        [Obsolete("Deprecated, seating uses pre-order throttling")]
        public int OrdersPerTimeSlot { get; set; }

        [Obsolete("Deprecated, seating uses pre-order throttling")]
        public Nullable<System.DateTime> OpeningTime { get; set; }

        [Obsolete("Deprecated, seating uses pre-order throttling")]
        public Nullable<System.DateTime> ClosingTime { get; set; }

        [Obsolete("Deprecated, pre-order delay no longer supported")]
        public int PreOrdersDelayHours { get; set; }
    }

    public class FAVOURITES_Response : ITorvoraAPiResponse
    {
        public FAVOURITES_Response_Response response { get; set; }
    }

    /// <summary>
    /// Price is a double paired with a currency code string, as in AppProduct.
    /// </summary>
    public class Favourite
    {
        public Int32 sequence { get; set; }

        public Int32 product_id { get; set; }
        public string product_text { get; set; }
        public string quick_text { get; set; }
        public string image { get; set; }
        public Int32 size_id { get; set; }
        public string size_text { get; set; }
        public double price { get; set; }
        public string price_ccy { get; set; }
    }

    public class FAVOURITES_Response_Response : BaseResponse
    {
        public FAVOURITES_Response_Response() : base()
        {

        }

        public FAVOURITES_Response_Response(Int32 Success) : base(Success)
        {
        }

        public List<Favourite> favourites { get; set; }
    }

    /// <summary>
    /// Consent values as strings, unlike the booleans in AcceptConsentResponse.
    /// </summary>
    public class GetConsentResponse : BaseResponse
    {        
        public string Terms { get; set; }
        public string Marketing { get; set; }
    }

    public class GetNotVisitedCustomerOrderResponse : BaseResponse
    {
        public String OrderID { get; set; }
    }

    /// <summary>
    /// Autocomplete reply read from JSON. As a BaseResponse it also has the success, language,
    /// locale and text_localisation fields, and these keep their constructor defaults when the JSON
    /// lacks them.
    /// </summary>
    public class GoogleMapsAutocompleteResponse : BaseResponse
    {
        [JsonProperty("status")]
        public String Status { get; set; }

        [JsonProperty("predictions")]
        public List<GoogleMapsAutocomplete_Prediction> Predictions { get; set; }
    }

    public class GoogleMapsAutocomplete_Prediction
    {
        [JsonProperty("description")]
        public String Description { get; set; }

        [JsonProperty("id")]
        public String Id { get; set; }

        /// <summary>
        /// Each entry gives an offset and a length, held in
        /// GoogleMapsAutocomplete_MatchedSubstring.
        /// </summary>
        [JsonProperty("matched_substrings")]
        public List<GoogleMapsAutocomplete_MatchedSubstring> MatchedSubstrings { get; set; }

        [JsonProperty("place_id")]
        public String PlaceId { get; set; }

        [JsonProperty("reference")]
        public String Reference { get; set; }

        [JsonProperty("terms")]
        public List<Term> Terms { get; set; }

        [JsonProperty("types")]
        public List<String> Types { get; set; }
    }

    public class GoogleMapsAutocomplete_MatchedSubstring
    {
        [JsonProperty("length")]
        public Int64 Length { get; set; }

        [JsonProperty("offset")]
        public Int64 Offset { get; set; }
    }
}
