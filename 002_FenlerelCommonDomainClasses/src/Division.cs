using System;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// Name of a division under an enterprise; isAdmin is lowercase here, unlike
    /// Enterprise.IsAdmin.
    /// </summary>
    public class Division : BaseClass
    {
        /// <summary>
        /// Key for a division
        /// </summary>
        [Key]
        public Guid DivisionEntityID { get; set; }
        /// <summary>
        /// Key for an enterprise
        /// </summary>
        public Guid EnterpriseEntityID { get; set; }
        /// <summary>
        /// The name of the merchant
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Bool
        /// </summary>
        public bool isAdmin { get; set; }

        /// <summary>
        /// Navigation to the owning enterprise by EnterpriseEntityID.
        /// </summary>
        public virtual Enterprise Enterprise { get; set; }
    }
}
