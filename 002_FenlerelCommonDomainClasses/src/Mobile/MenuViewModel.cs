/*
 * Menu view models whose constructors create their lists, so Categories and ProductOption start
 * out empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Mobile
{
    public class MenuViewModel
    {
        public MenuViewModel()
        {
            Categories = new List<MenuViewMenuModel>();
        }

        public List<MenuViewMenuModel> Categories { get; set; }
    }

    public class MenuViewProductVariantModel
    {
        public MenuViewProductVariantModel()
        {
            ProductOption = new List<MenuViewProductOptionModel>();
            // The selection limits default to exactly one option (minimum 1, maximum 1) until a
            // caller sets other values.
            SelectionMin = 1;
            SelectionMax = 1;
        }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public List<MenuViewProductOptionModel> ProductOption { get; set; }
        public int SelectionMin { get; set; }
        public int SelectionMax { get; set; }
        public int PricingMethod { get; set; }
        public bool OptionQuantities { get; set; }
        public bool IsActive { get; set; }
    }
}
