/*
 * A menu node with a parent menu ID, active and deleted flags, a remote ID of at most 30
 * characters and a display order, owning a list of products.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DataEntities
{
    public partial class MenuEntity : BaseEntity
    {

        public MenuEntity()
        {
        }
        public Guid MenuEntityID { get; set; }
        public string Name { get; set; }

        public Guid ParentMenuID { get; set; }
        public bool IsActive { get; set; }
        [MaxLength(30)]
        public string RemoteId { get; set; }
        public bool IsDeleted { get; set; }
        public string Image { get; set; }
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Keeps Newtonsoft.Json from writing Products, so serializing a menu does not follow each
        /// product's Menu property back into this menu.
        /// </summary>
        [JsonIgnore]
        public virtual List<ProductEntity> Products { get; set; }
    }
}
