using System;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// IsAdmin defaults to true for new instances.
    /// </summary>
    public class Enterprise : BaseClass
    {
        /// <summary>
        /// Key for an enterprise
        /// </summary>
        [Key]
        public Guid EnterpriseEntityID { get; set; }
        /// <summary>
        /// The name of the merchant
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// A bool
        /// </summary>
        public bool IsAdmin { get; set; } = true;

    }
}
