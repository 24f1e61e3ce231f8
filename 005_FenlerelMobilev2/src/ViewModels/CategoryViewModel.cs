/*
 * Shows the categories as a selectable filter list and saves the chosen filter back to the cart
 * service. Initialize loads the categories, filters them against the venue cache and wraps each
 * one in a selection view model. A category starts selected when no filter is stored or when the
 * stored filter contains its ID. The toggle commands change selections and then recompute
 * AllCategories. OnDone closes the popup and saves the selected IDs, saving null when every
 * category is selected. OnFavourites checks that categories load before it opens the favourites
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class CategoryViewModel : ExtMvxNavigationViewModel
    {
        private readonly ICartService cartService;
        private readonly IVenueService venueService;
        private readonly IUserDialogs userDialogs;


        /// <summary>
        /// The same collection instance is kept for the page's lifetime and refilled in place, so
        /// bindings to it stay attached.
        /// </summary>
        public INC<MvxObservableCollection<CategorySelectionViewModel>> CategoryList = new NC<MvxObservableCollection<CategorySelectionViewModel>>(new MvxObservableCollection<CategorySelectionViewModel>());

        /// <summary>
        /// True only when no entry in CategoryList is unselected, so an empty list also counts as
        /// all selected.
        /// </summary>
        public INC<bool> AllCategories = new NC<bool>();

        public CategoryViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, ICartService cartService, IVenueService venueService, IUserDialogs userDialogs) : base(logProvider, navigationService)
        {
            this.cartService = cartService;
            this.venueService = venueService;
            this.userDialogs = userDialogs;

            NavBarBackgroundColor = (Color)Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
        }

        public override async Task Initialize()
        {
            // A null filter means nothing has been stored yet, so every category starts selected.
            var categoryFilter = cartService.CategoryFilters();
            var responses = await cartService.GetCategories(false);
            responses = await cartService.UpdateAndFilterCategories(responses, venueService.VenueCache);

            // If the service returns null, categories is also null and the existing list is left
            // as it was.
            var categories = responses?.ConvertAll(item =>
            {
                return new CategorySelectionViewModel(item, categoryFilter == null || categoryFilter.Contains(item.CategoryEntityID));
            });

            if (responses != null)
            {
                // Replaces everything from index 0 to the current count, so earlier entries never
                // remain.
                CategoryList.Value.ReplaceRange(categories, 0, CategoryList.Value.Count);
            }

            UpdateAllCategoriesSelected();

            await base.Initialize();
        }

        public void OnClear()
        {
            foreach (var category in CategoryList.Value)
            {
                category.IsSelected.Value = false;
            }

            UpdateAllCategoriesSelected();
        }

        public void OnAll()
        {
            // Acts as a toggle: with 3 categories and 2 selected, allSelected ends false and all 3
            // become selected, and pressing it again clears all 3.
            var allSelected = true;
            foreach (var category in CategoryList.Value)
            {
                if (category.IsSelected.Value == false)
                {
                    allSelected = false;
                    break;
                }
            }

            foreach (var category in CategoryList.Value)
            {
                category.IsSelected.Value = !allSelected;
            }

            UpdateAllCategoriesSelected();
        }

        public void OnDone()
        {
            // The pop is not awaited, so the filters are saved while the popup is still closing.
            PopupNavigation.Instance.PopAsync();
            StoreCategoryFilters();
        }

        public async Task OnFavourites()
        {
            var response = await cartService.GetCategories(false);

            // A result with fewer than five categories is treated as a failed load, and the popup
            // is not shown.
            if (response.Count < 5)
            {
                await userDialogs.AlertAsync("Could not load categories, please try again later.", "Error", "Ok");
                return;
            }

            await DisplayPopup<CategoryFavouritesPage, CategoryFavouritesViewModel>(this);
        }
        #region Private Helper Methods

        /// <summary>
        /// Stops at the first unselected category, so AllCategories is true only when the loop
        /// finds none.
        /// </summary>
        private void UpdateAllCategoriesSelected()
        {
            foreach (var category in CategoryList.Value)
            {
                if (category.IsSelected.Value == false)
                {
                    AllCategories.Value = false;
                    return;
                }
            }
            AllCategories.Value = true;
        }

        private void StoreCategoryFilters()
        {
            var filters = new List<Guid>();

            foreach (var category in CategoryList.Value)
            {
                if (category.IsSelected.Value == true)
                {
                    filters.Add(category.Category.Value.CategoryEntityID);
                }
            }

            // When every category is selected, null is stored instead of the full list, which
            // Initialize reads back as no filter. For example, 4 of 4 selected saves null and 3 of
            // 4 saves three IDs. An empty list also saves null.
            if (filters.Count == CategoryList.Value.Count)
            {
                filters = null;
            }

            cartService.SetCategoryFilter(filters);
        }


        #endregion


        /// <summary>
        /// Flips one category and recomputes AllCategories so the "all" state stays in step with
        /// single taps.
        /// </summary>
        public void CategorySelected(CategorySelectionViewModel category)
        {
            category.IsSelected.Value = !category.IsSelected.Value;
            UpdateAllCategoriesSelected();
        }
    }
}
