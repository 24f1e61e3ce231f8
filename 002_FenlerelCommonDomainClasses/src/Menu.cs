/*
 * Named menu with active and soft-delete flags, a remote ID, an image, a display order and its
 * products.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class Menu : BaseClass
    {
        public Menu() {
            MenuEntityID = Guid.NewGuid();
        }

        /// <summary>
        /// Builds an inactive menu named after the terminal: "Bar" gives "Terminal Bar default
        /// menu".
        /// </summary>
        public Menu(string TerminalName) {
            MenuEntityID = Guid.NewGuid();
            Name = $"Terminal {TerminalName} default menu";
            IsActive = false;
        }
        public Guid MenuEntityID { get; set; }

        public string Name { get; set; }

        public Guid ParentMenuID { get; set; }

        public bool IsActive { get; set; }
        public string RemoteId { get; set; }
        public bool IsDeleted { get; set; }
        public string Image { get; set; } 
        /// <summary>
        /// Display order within UI
        /// </summary>
        public int DisplayOrder { get; set; } = 0;
        /// <summary>
        /// Newtonsoft.Json skips Products during serialization, so serialized menus carry no
        /// product list.
        /// </summary>
        [JsonIgnore]
        public virtual List<Product> Products { get; set; }
    }
}
