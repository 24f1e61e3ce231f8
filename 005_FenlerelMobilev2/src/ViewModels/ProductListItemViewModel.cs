using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Fenlerel.Common.DomainClasses.Mobile;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// One product row in the menu. SearchTerms is built once here, so later edits to the product
    /// do not change what a search matches.
    /// </summary>
    public class ProductListItemViewModel: MvxNotifyPropertyChanged
    {
        public INC<MenuViewProductModel> Product;
        public INC<int> Quantity;
        
        // The code was just changed to indicate whether the merchant is closed
        // we still intend to keep the field in case we would like to add a list of "unavailable" menu items - but that wasn't the use here.
        public INC<bool> IsClosed;

        // Indicates whether a menu item is hidden or shown publicly
        public INC<bool> IsHidden;

        public string SearchTerms { get; private set; }

        public ProductListItemViewModel(MenuViewProductModel product)
        {
            Product = new NC<MenuViewProductModel>(product);
            Quantity = new NC<int>();
            IsHidden = new NC<bool>();
            IsClosed = new NC<bool>();

            // Joins name, text, and every variant's and option's name and description with spaces.
            // Example: product "Latte" with variant "Large" gives "Latte <text> Large ...". Null
            // collections would throw here.
            SearchTerms = product.Name + " " + product.ProductText;
            foreach(MenuViewProductVariantModel variant in product.ProductVariants)
            {
                SearchTerms += " " + variant.Name;
                foreach (MenuViewProductOptionModel option in variant.ProductOption)
                {
                    SearchTerms += " " + option.Name + " " + option.Description;
                }
            }
        }
    }
}
