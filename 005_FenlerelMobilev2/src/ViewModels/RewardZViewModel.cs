using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Rewards page that only opens external sign-up pages in the system browser.
    /// </summary>
    public class RewardZViewModel : ExtMvxNavigationViewModel
    {

        public RewardZViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            // These need to be added for all pages not wanting the nav bar in place on the other hand - not all pages will want the effect this one has
            this.NavBarBackButtonVisible = false;
            // Requires a "TransparentMainBlue" Color in the application resources. A missing key
            // throws when the page is created.
            this.NavBarBackgroundColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["TransparentMainBlue"]; // Set the Page to nothing
            this.NavBarDrawBehind = true; // Set the page to draw behind the abs layout inside the content header
        }

        //RewardZ Register
        public async Task OnOpenFizzRegister()
        {
            // The same web host as OnOpenFizz, but with a registration path.
            await Browser.OpenAsync("https://benefits-portal.example/Registerwithcode/ZP062020", BrowserLaunchMode.SystemPreferred);
        }

        //RewardZ Enroll
        public async Task OnOpenFizz()
        {
            await Browser.OpenAsync("https://benefits-portal.example/", BrowserLaunchMode.SystemPreferred);
        }
    }
}
