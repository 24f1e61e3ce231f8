/*
 * Holds a promotion code and description for one terminal, with an active flag; no constructor
 * sets PromotionCodeEntityID, so it keeps its default until assigned.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// The PromotionCode entity
    /// </summary>
    public class PromotionCode: BaseClass 
    {
        public Guid PromotionCodeEntityID { get; set; }
        public Guid TerminalEntityID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

}
