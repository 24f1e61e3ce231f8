/*
 * Menu tree reply: MENU_Response wraps a body listing MenuLocation nodes, and each node can hold
 * its own menu_locations, so the tree nests to any depth.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System;
    using System.Collections.Generic;

    public class MenuLocation
    {
        public int sequence { get; set; }
        public Guid id { get; set; }
        public string name { get; set; }

        public string products_type { get; set; }
        /// <summary>
        /// An int kept apart from menu_locations; nothing here keeps the two consistent.
        /// </summary>
        public int has_sub_locations { get; set; }

        public List<MenuLocation> menu_locations { get; set; }
    }

    public class MENU_Response : ITorvoraAPiResponse
    {
        public MENU_Response_Response response { get; set; }
    }

    public class MENU_Response_Response : BaseResponse
    {
        public MENU_Response_Response() { }
        public MENU_Response_Response(int Success) : base(Success) { }

        public List<MenuLocation> menu_locations { get; set; }
    }
}
