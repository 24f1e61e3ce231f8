/*
 * Builds a fixed list of seven intro carousel slides, with the favourites slide worded differently
 * on iOS. As the user scrolls, the button label switches between Skip and Done. The last slide
 * offers picking favourite categories: OnChooseFavourites loads venues for fixed coordinates,
 * fetches categories, filters them against the venue cache and then opens a popup. OnSkip stores
 * that the introduction was seen and moves on to the main tabbed view.
 */
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using MvvmCross.Plugin.FieldBinding;
using Acr.UserDialogs;
using Fenlerel.Mobile.v2.Services;
using Fenlerel.Mobile.v2.Services.Interfaces;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using System.Linq;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class TutorialViewModel : ExtMvxNavigationViewModel
    {
        private readonly IUserDialogs userDialogs;
        private readonly ICartService cartService;
        private readonly IVenueService venueService;
        public IMvxCommand<CarouselItem> OnCurrentItemChangedCommand { get; private set; }
        public IMvxAsyncCommand OnChooseFavouritesCommand { get; private set; }

        /// <summary>
        /// Field initialisers run before the constructor, so the list exists when the slides are
        /// added; the order of the Add calls is the display order.
        /// </summary>
        public INC<List<CarouselItem>> CarouselItems = new NC<List<CarouselItem>>(new List<CarouselItem>());
        /// <summary>
        /// Stays "Skip" until OnCurrentItemChanged reports the last slide.
        /// </summary>
        public INC<string> ButtonText = new NC<string>("Skip");

        public TutorialViewModel(
            IMvxLogProvider logProvider, 
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ICartService cartService,
            IVenueService venueService
            ) : base(logProvider, navigationService)
        {
            this.userDialogs = userDialogs;
            this.cartService = cartService;
            this.venueService = venueService;

            this.Title = "Tutorial";


            // Bind Carousel Helper
            OnCurrentItemChangedCommand = new MvxCommand<CarouselItem>(OnCurrentItemChanged);
            OnChooseFavouritesCommand = new MvxAsyncCommand(OnChooseFavourites);

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Welcome to Fenlerel!",
                Image = "intro_1",
                Name = "Pre - Order at your favourite places to be collected or delivered to your table, home or workplace."
            });

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Sign Up",
                Image = "intro_2",
                Name = "Sign up and insert card details prior to, or when you place your first order."
            });            

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Venue",
                Image = "intro_3",
                Name = "Choose a nearby venue or use the search box, you can also choose which type of venues to show using the category filter."
            });

            string FavouriteText;
            // iOS gets the swipe wording; every other platform gets the press-and-hold wording.
            if (Device.RuntimePlatform == Device.iOS) { 
                 FavouriteText = "Choose your favourite venues by swiping on a venue and clicking favourite, favourites appear at the top of your venue list.";
            }
            else 
            {   
                FavouriteText = "Choose your favourite venues by pressing and holding on a venue, then select favourite, favourites appear at the top of your venue list.";
            };

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Favourites",
                Image = "intro_3b",
                Name = FavouriteText
            });

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Products",
                Image = "intro_4",
                Name = "Choose your products, check your order and pay."
            });

            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Your Order",
                Image = "intro_5",
                Name = "You will be alerted when your order is being prepared, ready to collect or on its way to you. You can also repeat a previous order."
            });

            // Added last, so OnCurrentItemChanged compares against this slide to show "Done";
            // ChooseCategory marks it as the category picker and it has no image.
            CarouselItems.Value.Add(new CarouselItem
            {
                Title = "Categories",
                ChooseCategory = true,
                Image = "",
                Name = "Choose your 5 favourite categories and we'll display them right on the home page."
            });
        }

        private async Task OnChooseFavourites()
        {
            // Shown before the try so that the finally hides it even when a call throws; the
            // exception still propagates, and the count check below is not reached.
            userDialogs.ShowLoading("Loading Categories");

            List<CategoriesResponse> cr;
            try
            {
                // The returned venues are not used; the call runs for its effect on
                // venueService.VenueCache, which the filtering step reads.
                await venueService.GetVenues(52.4862, 1.8904);

                cr = await cartService.GetCategories(false);

                // cr is replaced by the filtered list, so the count check below sees only the
                // categories that survived filtering.
                cr = await cartService.UpdateAndFilterCategories(cr, venueService.VenueCache);
                cartService.CategoryFavourites(); 
            }
            finally
            {
                userDialogs.HideLoading();
            }

            // Fewer than five categories, for example three after filtering, gives an alert and no
            // popup, matching the five favourites the slide asks for.
            if( cr.Count < 5)
            {
                await userDialogs.AlertAsync("Could not load categories, please try again later.", "Error", "Ok");
                return;
            }


            await ExtMvxNavigationViewModel.DisplayPopup<CategoryFavouritesPage, CategoryFavouritesViewModel>(this);
        }

        public async Task OnSkip()
        {
            // Stored before navigating, under the key "HasSeenIntroduction".
            Xamarin.Essentials.Preferences.Set("HasSeenIntroduction", true);
            await this.NavigationService.Navigate<MainTabbedViewModel>();
        }

        public class CarouselItem
        {
            public string Title { get; set; }
            public string Name { get; set; }
            public string Image { get; set; }
            public bool ChooseCategory { get; set; }
        }

        public void OnCurrentItemChanged(CarouselItem item)
        {
            // Compares by reference, so the item must be the very object in the list; with seven
            // slides this is the one at index 6.
            if (item == CarouselItems.Value[CarouselItems.Value.Count - 1])
            {
                ButtonText.Value = "Done";
            }
            else
                ButtonText.Value = "Skip";
        }

    
        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }
    }
}
