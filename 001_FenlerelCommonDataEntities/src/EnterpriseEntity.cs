/*
 * A named enterprise whose primary key is set explicitly with [Key]; DivisionEntity rows refer to
 * it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DataEntities
{
    public class EnterpriseEntity : BaseEntity
    {
        [Key]
        public Guid EnterpriseEntityID { get; set; }
        public string Name{ get; set; }
        public EnterpriseEntity() { }
    }
}
