using System;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    /// <summary>
    /// The customer's profile as the mobile API sends it. A null isFingerPrintEnabled means the
    /// setting was never chosen.
    /// </summary>
    public class CUSTOMER_DETAIL : BaseResponse
    {
        public Guid id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string gender { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string image { get; set; }
        public string country { get; set; }
        public bool? isFingerPrintEnabled { get; set; }
        public int staffDiscountPercentage { get; set; }
        public bool marketing { get; set; }
    }
}
