/*
 * Order reference and status as strings, wrapped in the response property of
 * ORDER_DETAILS_Response.
 */
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Legacy.MobileApi.ApiModels
{
    public class ApiOrderDetails
    {
        public string OrderRef { get; set; }

        public string Status { get; set; }
    }

    public class ORDER_DETAILS_Response : ITorvoraAPiResponse
    {
        public ApiOrderDetails response { get; set; }
    }
}
