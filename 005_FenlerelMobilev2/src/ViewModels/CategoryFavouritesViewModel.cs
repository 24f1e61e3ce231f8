/*
 * Lets the user swap favourite categories. Picking one slot offers, as replacements, the
 * categories that are not already favourites. Initialize loads the stored favourites and the
 * category list, filtered against the venue cache, before base initialization runs;
 * CategorySelected relies on CategoriesList having been set there. Each swap writes the whole
 * favourites list back to the cart service. A small separate class pairs a category with a
 * selection flag for binding.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using FieldBinding = MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Services;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class CategoryFavouritesViewModel : ExtMvxNavigationViewModel
    {
        private readonly ICartService cartService;
        private readonly IUserDialogs userDialogs;
        private readonly IVenueService venueService;

        public MvxObservableCollection<CategoriesResponse> FavList;

        public List<CategoriesResponse> CategoriesList;

        public CategoryFavouritesViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, 
            ICartService cartService, IUserDialogs userDialogs, IVenueService venueService
            )
            : base(logProvider, navigationService)
        {
            this.cartService = cartService;
            this.userDialogs = userDialogs;
            this.venueService = venueService;

            FavList = new MvxObservableCollection<CategoriesResponse>();
            
            // The colour is read from the TransparentMainBlue application resource at
            // construction, so that resource must exist and hold a Color.
            NavBarBackgroundColor = (Color)Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
        }

        public override async Task Initialize()
        {
            // Favourites are read synchronously, while the category request passes refresh: false
            // and is then filtered against the venue cache.
            var favs = cartService.CategoryFavourites();
            var list = await cartService.GetCategories(refresh: false);
            var items = await cartService.UpdateAndFilterCategories(list, venueService.VenueCache);

            CategoriesList = items;
            FavList.ReplaceWith(favs);
            await base.Initialize();
        }

        public  void OnDone()
        {
            // The popup close is started but not awaited, so StoreCategoryFilters runs straight
            // after it.
            PopupNavigation.Instance.PopAsync(animate:true);
            StoreCategoryFilters();
        }

        private void StoreCategoryFilters()
        {
        }

        public async Task CategorySelected(CategoriesResponse category)
        {
            // A category counts as already a favourite when any favourite has the same
            // CategoryEntityID, so candidates are compared by id, not by reference.
            var choicesList = CategoriesList.Where(x => FavList.FirstOrDefault(item => item.CategoryEntityID == x.CategoryEntityID) == null).ToList();

            string[] choices = choicesList.ConvertAll(item => item.Name).ToArray();
            string prompt = "Choose Favourite";
            // With no candidates the sheet still opens, showing only Cancel under a different
            // title.
            if (choices.Length == 0)
            {
                prompt = "No Categories Available";
            }

            string choice = await userDialogs.ActionSheetAsync(prompt, "Cancel", null, null, choices);
            if (choice != null && choice != "Cancel")
            {
                // The choice is mapped back by Name, so if two categories share a name, the first
                // one in CategoriesList is used.
                CategoriesResponse choiceCategory = CategoriesList.FirstOrDefault(item => item.Name == choice);
                if (choiceCategory != null)
                {
                    // The tapped slot is found by reference in FavList, and the swap is skipped if
                    // it is not found. Example: favourites [A, B, C], tapping B and choosing D
                    // gives [A, D, C].
                    int position = FavList.IndexOf(category);
                    if (position >= 0)
                    {
                        FavList.RemoveAt(position);
                        FavList.Insert(position, choiceCategory);
                        cartService.SetCategoryFavourites(FavList.ToList());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wraps a category and a selected flag as field-bound values for a single row.
    /// </summary>
    public class CategorySelectionViewModel : MvxNotifyPropertyChanged
    {
        public FieldBinding.INC<CategoriesResponse> Category;
        public FieldBinding.INC<bool> IsSelected;

        public CategorySelectionViewModel(CategoriesResponse category, bool isSelected)
        {
            Category = new FieldBinding.NC<CategoriesResponse>(category);
            IsSelected = new FieldBinding.NC<bool>(isSelected);
        }
    }
}
