/*
 * A named division belonging to one enterprise; [Key] marks DivisionEntityID as the primary key,
 * and EnterpriseEntityID backs the Enterprise navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DataEntities
{
    public class DivisionEntity: BaseEntity
    {
        [Key]
        public Guid DivisionEntityID { get; set; }
        public Guid EnterpriseEntityID{ get; set; }
        public string Name { get; set; }
        public virtual EnterpriseEntity Enterprise { get; set; }
        public DivisionEntity() { }
    }
}
