/*
 * Nested data shapes for a menu view: a category holds products, each product holds variants, and
 * options form a separate flat shape with a price and flags. The category and product constructors
 * create empty lists, so a freshly built object reads Products or ProductVariants as an empty list
 * rather than null. A setter can still replace either list with null.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Mobile
{
    /// <summary>
    /// A menu category with its products.
    /// </summary>
    public class MenuViewMenuModel
    {
        public MenuViewMenuModel()
        {
            // Created here so callers can add products without first checking for null.
            Products = new List<MenuViewProductModel>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public List<MenuViewProductModel> Products { get; set; }
    }

    public class MenuViewProductModel
    {
        public MenuViewProductModel()
        {
            ProductVariants = new List<MenuViewProductVariantModel>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ProductText { get; set; }
        public string Image { get; set; }
        public string RemoteId { get; set; }
        public decimal Price { get; set; }
        public bool IsAlcoholic { get; set; }
        public List<MenuViewProductVariantModel> ProductVariants { get; set; }
    }

    public class MenuViewProductOptionModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; }
        public bool IsAlcoholic { get; set; }
        public bool IsDefault { get; set; }
    }
}
