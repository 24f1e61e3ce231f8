/*
 * Holds an acquirer callback for a deal: one CalnoviaDealId and a list of merchant entries, each
 * with a shop id, a Mid and its Tids. Both constructors start their lists empty rather than null.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.Models.CallevanOnboarding.AcquirerCallBack
{
    public class CallBackDto
    {
        public CallBackDto()
        {
            MerchantIds = new List<CallBackMerchantDto>();
        }
        public string CalnoviaDealId { get; set; }

        public List<CallBackMerchantDto> MerchantIds { get; set; }
    }

    public class CallBackMerchantDto
    {
        public CallBackMerchantDto()
        {
            Tids = new List<string>();
        }
        public string CalnoviaShopId { get; set; }
        public string Mid { get; set; }
        public List<string> Tids { get; set; }

    }
}
