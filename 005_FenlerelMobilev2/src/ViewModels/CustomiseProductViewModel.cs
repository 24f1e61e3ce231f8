using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Rg.Plugins.Popup.Contracts;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Mobile.v2.Behaviours;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;
namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Popup view model where a customer picks options for one menu item. Options are held per
    /// variant group so each group's minimum and maximum can be enforced as selections change.
    /// </summary>
    public class CustomiseProductViewModel : ExtMvxNavigationViewModel
    {
        private readonly IPopupNavigation popupNavigation;
        private readonly ICartService cartService;
        private readonly IUserDialogs userDialogs;


        public INC<VenueResponse> Venue;
        public INC<Terminal> Terminal;
        public INC<MenuViewProductModel> Product;
        public INC<CartModel> Cart;
        public INC<string> TitleImage = new NC<string>("icon_placeholder");
        public INC<ObservableCollection<ProductVariantGroupModel>> ProductVariantList;
        public INC<int> Quantity;
        public INC<bool> NotAvailable;

        public IMvxCommand<ProductOptionListViewModel> OnOptionQuantityChangeCommand { get; private set; }

        public CustomiseProductViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService,
            IPopupNavigation popupNavigation, ICartService cartService, IUserDialogs userDialogs)
            : base(logProvider, navigationService)
        {
            this.popupNavigation = popupNavigation;
            this.cartService = cartService;
            this.userDialogs = userDialogs;

            Venue = new NC<VenueResponse>();
            Terminal = new NC<Terminal>();
            Cart = new NC<CartModel>();
            Product = new NC<MenuViewProductModel>();

            ProductVariantList = new NC<ObservableCollection<ProductVariantGroupModel>>();
            Quantity = new NC<int>(1);
            NotAvailable = new NC<bool>();

            OnOptionQuantityChangeCommand = new MvxCommand<ProductOptionListViewModel>(OnOptionQuantityChanged);

            NavBarBackgroundColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
        }

        /// <summary>
        /// Product must not be null, because its Image is read straight away. The cart is looked up
        /// for the given terminal before the option list is built, because building the list ends
        /// in UpdateQuantity, which reads Cart.
        /// </summary>
        public void Prepare(VenueResponse venue, Terminal terminal, MenuViewProductModel product, bool notAvailable)
        {
            Venue.Value = venue;
            Terminal.Value = terminal;
            Product.Value = product;
            NotAvailable.Value = notAvailable;

            if (Product.Value.Image != null)
            {
                TitleImage.Value = Product.Value.Image;
            }
            else if (Venue.Value != null)
            {
                TitleImage.Value = Venue.Value.Image;
            }
            else
            {
                //Set to 'no picture available' image
                TitleImage.Value = "icon_placeholder";
            }
            Cart.Value = cartService.GetCart(Terminal.Value);
            CreateMenuList();
        }

        /// <summary>
        /// CreateMenuList - creates the list to represent each product variant group 
        /// and creates a list of product option lists within that
        /// Required as Product contains flat lists and the quantity is on the parent
        /// variant group node
        /// </summary>
        private void CreateMenuList()
        {
            // Each call replaces the whole collection, so earlier selections are dropped.
            ProductVariantList.Value = new ObservableCollection<ProductVariantGroupModel>();
            foreach (MenuViewProductVariantModel pv in Product.Value.ProductVariants)
            {
                if (pv.IsActive)
                {
                    //initialise the product option list
                    ProductVariantGroupModel pvm = new ProductVariantGroupModel();
                    pvm.Name = pv.Name;
                    pvm.SelectionMin = pv.SelectionMin;
                    pvm.SelectionMax = pv.SelectionMax;
                    pvm.PricingMethod = pv.PricingMethod;
                    pvm.OptionQuantities = pv.OptionQuantities;

                    // ChooseText is set only when SelectionMax is positive and is otherwise left
                    // as it was. For example, min 2/max 2 gives "Choose 2 options", min 0/max 3
                    // gives "Choose up to 3 options", and min 1/max 3 gives "Choose 1 to 3
                    // options".
                    if (pvm.SelectionMax > 0)
                    {
                        if (pvm.SelectionMin == pvm.SelectionMax)
                        {
                            pvm.ChooseText = $"Choose {pvm.SelectionMax} option" + (pvm.SelectionMax > 1 ? "s" : "");
                        }
                        else if (pvm.SelectionMin == 0)
                        {
                            if (pvm.SelectionMax == 1)
                            {
                                pvm.ChooseText = $"Choose 1 option";
                            }
                            else
                            {
                                pvm.ChooseText = $"Choose up to {pvm.SelectionMax} option" + (pvm.SelectionMax > 1 ? "s" : "");
                            }
                        }
                        else
                        {
                            pvm.ChooseText = $"Choose {pvm.SelectionMin} to {pvm.SelectionMax} options";
                        }
                    }
                    
                    // The group is added before its options, and the options are then added to
                    // that same group instance, so the list still ends up complete.
                    ProductVariantList.Value.Add(pvm);
                    foreach (MenuViewProductOptionModel pom in pv.ProductOption)
                    {
                        // Inactive options and inactive groups never get a row, so they cannot be
                        // selected or counted.
                        if (pom.IsActive)
                        {
                            // Each option carries its group's pricing method and quantity flag, so
                            // it knows whether it shows a tick or a quantity control.
                            pvm.Add(new ProductOptionListViewModel(pom, pv.PricingMethod, pvm.OptionQuantities));
                        }
                    }
                }
            }
            //See if there are any variants that are pick lists and need defaulting
            UpdateVariants(null);
        }

        /// <summary>
        /// VariantSelected
        /// Called when an item is clocked in the CvVariants list, to decide
        /// whether it should be deselected or not
        /// </summary>
        /// <param name="option"></param>
        public void VariantSelected(ProductOptionListViewModel option)
        {
            // Options with quantities change only through OnOptionQuantityChanged, so taps on them
            // are ignored here.
            if (option.OptionQuantities.Value)
            {
                //ignore, quantities have their own control
                return;
            }
            if (option.IsAvailable.Value)
            {
                ProductVariantGroupModel group = GetVariantGroupForOption(option);
                // In a group that requires exactly one choice, tapping the selected option does
                // nothing. This keeps the group at one selection, like a radio button.
                if (option.IsSelected.Value && NumberSelectionsAvailableInOptionsGroup(option) == 1 && group.SelectionMin == 1 && group.SelectionMax == 1)
                {
                    //ignore, can't deselect the only item
                }
                else
                {
                    option.IsSelected.Value = !option.IsSelected.Value;
                    UpdateVariants(option.IsSelected.Value ? option : null);
                }
            }
            else
            {
                // An unavailable option can still be picked when its group holds exactly one
                // selection. UpdateVariants then sees 2 selected against a maximum of 1, keeps
                // this option and deselects the other, which swaps the choice.
                if (!option.IsSelected.Value && NumberSelectionsAvailableInOptionsGroup(option) == 1)
                {
                    option.IsSelected.Value = !option.IsSelected.Value;
                    UpdateVariants(option.IsSelected.Value ? option : null);
                }
                //else ignore
            }
        }


        /// <summary>
        /// Options that are not in any group are ignored.
        /// </summary>
        private void OnOptionQuantityChanged(ProductOptionListViewModel option)
        {
            if (GetVariantGroupForOption(option) != null)
            {
                //Update the IsSelected
                option.IsSelected.Value = option.Quantity.Value != 0;
                UpdateVariants(option);
            }
        }

        /// <summary>
        /// UpdateVariants
        /// Called after every option selection to ensure teh user is only
        /// allowed to select what they are entitled to select, by variant group requirements
        /// E.g. you can only allow 2 Sauces or 2 Cheeses from each variant group.
        /// Algorithm
        ///  - All options should be enabled - unless we tell it otherwise
        ///  - For each variant group see if there are more option listed that the variant group allows
        ///  - If there are more options listed this needs actioning
        ///  - If the latest action is to go over maximum for the variant group (latestValue passed to us is not null and we are over the max) then unselectand disable all others in group
        ///  - If the user is under max, then them use disable all others options in the group
        /// </summary>
        private void UpdateVariants(ProductOptionListViewModel lastOptionSelected)
        {
            foreach (ProductVariantGroupModel pvg in ProductVariantList.Value)
            {

                int numberSelected = NumberSelectedInGroup(pvg);
                int maximumSelected = pvg.SelectionMax;

                // Quantity groups are trimmed by reducing quantities. They are never disabled.
                if (pvg.OptionQuantities)
                {
                    //If we are over the max we have to reduce one or more options; -1 means no max
                    int reduceByAmount = maximumSelected == -1 ? 0 : numberSelected - maximumSelected;

                    //Always reduce the last one we selected first, if there is no last one don't worry this will be taken care later on
                    if (lastOptionSelected != null && reduceByAmount > 0)
                    {
                        int newQuantity = lastOptionSelected.Quantity.Value - reduceByAmount;
                        lastOptionSelected.Quantity.Value = Math.Max(0,newQuantity);
                        lastOptionSelected.IsSelected.Value = lastOptionSelected.Quantity.Value != 0;
                        reduceByAmount = Math.Max(0, -newQuantity); //carry over to next check
                    }

                    //Now reduce any others we need to by required amounts to get below MAX
                    if (reduceByAmount > 0)
                    {
                        // Any excess still left is taken from the other options in list order
                        // until it reaches 0.
                        foreach (ProductOptionListViewModel option in pvg)
                        {
                            //Only if we haven't already taken from the last option
                            if (option != lastOptionSelected)
                            {
                                int newQuantity = option.Quantity.Value - reduceByAmount;
                                option.Quantity.Value = Math.Max(0, newQuantity);
                                option.IsSelected.Value = option.Quantity.Value != 0;
                                reduceByAmount = Math.Max(0, -newQuantity); //carry over to next check
                            }
                            if (reduceByAmount <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //If this is a single slection group then auto select the option if default is defined for it
                    if (numberSelected == 0 && pvg.SelectionMin == 1 && pvg.SelectionMax == 1)
                    {
                        ProductOptionListViewModel po = GetDefaultOptionForGroup(pvg);
                        if (po != null)
                        {
                            if (po.IsSelected.Value == false)
                            {
                                //Default for group is to select it if nothing is seleceted
                                po.IsSelected.Value = true;
                                numberSelected++;
                            }
                        }
                    }


                    foreach (ProductOptionListViewModel option in pvg)
                    {
                        // A SelectionMax of -1 means there is no limit, so every option stays
                        // available.
                        if (maximumSelected == -1)
                        {
                            option.IsAvailable.Value = true;
                        }
                        else
                        {
                            // When the group is over its maximum, the option just picked is kept.
                            // Every other option is deselected and disabled, and the count is
                            // lowered as each one is dropped.
                            if (numberSelected > maximumSelected)
                            {
                                //Too many
                                if (option == lastOptionSelected)
                                {
                                    option.IsAvailable.Value = true;
                                }
                                else
                                {
                                    if (option.IsSelected.Value)
                                    {
                                        option.IsSelected.Value = false;
                                        numberSelected--;
                                    }
                                    option.IsAvailable.Value = false;
                                }

                            }
                            else
                            {
                                // Below the maximum, every option is available. At the maximum,
                                // only the selected options stay enabled, so that they can still
                                // be deselected.
                                if (maximumSelected > numberSelected || option.IsSelected.Value)
                                {
                                    option.IsAvailable.Value = true;
                                }
                                else
                                {
                                    option.IsAvailable.Value = false;
                                }
                            }
                        }
                    }
                }
            }
            // The quantity shown tracks the cart entry for the current option set.
            UpdateQuantity();
        }

        private void UpdateQuantity()
        {
            // Quantity changes only when the product is already in the cart. It is then set to the
            // cart's count for this exact option combination, which may be 0.
            if (Cart.Value.ProductQuantity(Product.Value.Id) > 0)
            {
                int quantity = Cart.Value.ProductQuantity(Product.Value.Id, GetSelectedOptions());
                Quantity.Value = quantity;
            }
        }

        /// <summary>
        /// GetDefaultOptionForGroup
        /// Gets the default option from a group of options in a variant group
        ///  will return null if not found
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private ProductOptionListViewModel GetDefaultOptionForGroup(ProductVariantGroupModel group)
        {
            foreach (ProductOptionListViewModel option in group)
            {
                // The first default in list order wins, and later defaults are ignored.
                if (option.ProductOption.Value.IsDefault)
                {
                    return option;
                }
            }
            return null;
        }

        /// <summary>
        /// NumberSelectionsAvailableInOptionsGroup
        /// Gets the number of selections made in the variant group containing
        /// this option, or 0 if the option is in no group
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private int NumberSelectionsAvailableInOptionsGroup(ProductOptionListViewModel option)
        {
            ProductVariantGroupModel pvg = GetVariantGroupForOption(option);
            if (pvg != null)
            {
                return NumberSelectedInGroup(pvg);
            }
            return 0;
        }

        /// <summary>
        /// GetVariantGroupForOption
        /// Gets the variation group containing this option
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private ProductVariantGroupModel GetVariantGroupForOption(ProductOptionListViewModel option)
        {
            foreach (ProductVariantGroupModel group in ProductVariantList.Value)
            {
                // Returns null when the option belongs to no group, and callers treat that as "no
                // group".
                if (group.Contains(option))
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// NumberSelectedInGroup
        /// Counts the number of selected boxes in the option group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private int NumberSelectedInGroup(ProductVariantGroupModel group)
        {
            int numberSelected = 0;
            foreach (ProductOptionListViewModel po in group)
            {
                if (po.IsSelected.Value)
                {
                    // An option with quantities counts as its quantity rather than as 1. For
                    // example, 3 of one milk counts as 3 toward the maximum.
                    if (po.OptionQuantities.Value)
                    {
                        numberSelected = numberSelected + po.Quantity.Value;
                    }
                    else
                    { 
                        numberSelected++;
                    }
                }
            }
            return numberSelected;
        }

        public async Task AddToCart()
        {
            // An unavailable product cannot be added, and no message is shown.
            if (NotAvailable.Value)
            {
                return;
            }

            ///Check that all conditions are met 
            /// besides making sure they meet the minimum requirements we also want to 
            /// check that they meet them by summing up the variants
            var (isValid, message) = CheckIfWeMeetSelectionRequirements();
            if (isValid)
            {
                // Sets, rather than adds to, the quantity for this product with this exact option
                // list.
                Cart.Value.SetProductQuantity(Product.Value.Id, GetSelectedOptions(), Quantity.Value);
                // Closes every open popup, including this one.
                await popupNavigation.PopAllAsync();
            }
            else
            {
                await userDialogs.AlertAsync(message: message, title: "Options", okText: "Cancel");
            }
        }

        /// <summary>
        /// CheckIfWeMeetSelectionRequirements
        /// Checks if we meet selection requirmeents by adding up the min,max or single quantities with proper restraints
        /// </summary>
        /// <returns></returns>
        private (bool, string) CheckIfWeMeetSelectionRequirements()
        {
            ///Use this variable determine the amount of variants,
            ///huge assumption is made if you only have one variant picker (e.g 3 milks) then the sum of that variant is the quantity
            foreach (ProductVariantGroupModel group in ProductVariantList.Value)
            {
                int quantityOrPickerCount = 0;

                foreach (ProductOptionListViewModel item in group)
                {
                    if (item.IsSelected.Value)
                    {
                        if (group.OptionQuantities)
                        {
                            quantityOrPickerCount += item.Quantity.Value;
                        }
                        else
                        {
                            quantityOrPickerCount++;
                        }
                    }
                }

                // Groups are checked in list order, and only the first failing group is reported.
                if (quantityOrPickerCount < group.SelectionMin) 
                {
                    return (false, $"You must select at least {group.SelectionMin} options for {group.Name}");
                }
                else if (group.SelectionMax != -1 && quantityOrPickerCount > group.SelectionMax)
                {
                    return (false, $"You've selected too many options for {group.Name}");
                }
            }
            return (true, null);
        }

        private List<Guid> GetSelectedOptions()
        {
            List<Guid> selectedIds = new List<Guid>();
            foreach (ProductVariantGroupModel group in ProductVariantList.Value)
            {
                foreach (ProductOptionListViewModel option in group)
                {
                    if (option.IsSelected.Value)
                    {
                        // An option chosen with a quantity appears once per unit. For example, 2
                        // of one sauce adds its Id twice, so the cart tells combinations apart by
                        // these repeats.
                        int repeats = option.OptionQuantities.Value ? option.Quantity.Value : 1;
                        for (int i=0; i < repeats; i++)
                        {
                            selectedIds.Add(option.ProductOption.Value.Id);
                        }
                    }
                }
            }
            return selectedIds;
        }

        /// <summary>
        /// Closes the popups without touching the cart.
        /// </summary>
        public async Task Cancel()
        {
            await popupNavigation.PopAllAsync();
        }
    }
}
