/*
 * Wraps one menu product option with bindable fields for its selection, availability, pricing
 * method, quantity and whether option quantities apply. The constructor stores the option and
 * copies in the pricing method and option-quantities flag, while selection, availability and
 * quantity start at their defaults.
 */
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Fenlerel.Common.DomainClasses.Mobile;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ProductOptionListViewModel : MvxNotifyPropertyChanged
    {
        public INC<MenuViewProductOptionModel> ProductOption;
        public INC<bool> IsSelected = new NC<bool>();
        public INC<bool> IsAvailable = new NC<bool>();

        public INC<int> PricingMethod = new NC<int>(0);

        //quantity code
        public INC<int> Quantity = new NC<int>(0);
        public INC<bool> OptionQuantities = new NC<bool>(false);

        public ProductOptionListViewModel(MenuViewProductOptionModel product, int pricingMethod, bool optionQuantities)
        {
            ProductOption = new NC<MenuViewProductOptionModel>(product);
            PricingMethod.Value = pricingMethod;
            OptionQuantities.Value = optionQuantities;
        }
    }
}
