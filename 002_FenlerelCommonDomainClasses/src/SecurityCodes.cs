/*
 * Records an integer security code and an optional fingerprint flag for one device id, tied to a
 * customer; no constructor sets SecurityCodesEntityID, so it keeps its default until assigned.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// The SecurityCodes entity
    /// </summary>
    public class SecurityCodes: BaseClass 
    {
        public Guid SecurityCodesEntityID { get; set; }
		public string DeviceID { get; set; }
		public int SecurityCode { get; set; }
		public bool? IsFingerPrintEnabled { get; set; }
        public Guid CustomerEntityID { get; set; }

        public virtual Customer Customer { get; set; }
    }

}
