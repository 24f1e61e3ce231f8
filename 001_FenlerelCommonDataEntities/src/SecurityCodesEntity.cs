/*
 * A numeric security code for a customer on one device, with a nullable fingerprint setting that
 * can be true, false or unset.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class SecurityCodesEntity : BaseEntity
    {
        public Guid SecurityCodesEntityID { get; set; }
        public string DeviceID { get; set; }
        public int SecurityCode { get; set; }
        public bool? IsFingerPrintEnabled { get; set; }
        public Guid CustomerEntityID { get; set; }
        public virtual CustomerEntity Customer { get; set; }
        public SecurityCodesEntity() { }
    }
}
