/*
 * Venue categories reply in the wrapper pattern: the body lists VENUE_Menu entries, each an int id
 * and a name.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System.Collections.Generic;

    public class VENUE_CATEGORIES_Response : ITorvoraAPiResponse
    {
        public VENUE_CATEGORIES_Response_Response response { get; set; }
    }

    public class VENUE_CATEGORIES_Response_Response : BaseResponse
    {
        public List<VENUE_Menu> venue_categories { get; set; }
        public VENUE_CATEGORIES_Response_Response()
        {
            // The list starts empty rather than null. This body has no Success constructor.
            venue_categories = new List<VENUE_Menu>();
        }
    }

    public class VENUE_Menu
    {
        public int venue_Menu_id { get; set; }
        public string venue_Menu_name { get; set; }
    }
}
