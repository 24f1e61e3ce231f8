/*
 * Backs the settings screen: four methods open bundled HTML pages in HtmlViewerViewModel by
 * passing a title and resource name, OnTutorial opens TutorialViewModel, and OnEnvironment shows a
 * bottom action sheet for choosing the backend environment. Each sheet option writes the chosen
 * EnvironmentType to GlobalSettings.Instance and to the bound Environment field in one chained
 * assignment, then starts a logout through the authentication service. The environment only
 * changes inside those option callbacks.
 */
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class SettingsViewModel : ExtMvxNavigationViewModel
    {
        private readonly IUserDialogs userDialogs;
        private readonly IAuthenticationService authenticationService;

        /// <summary>
        /// Public field rather than a property so the FieldBinding plugin can bind it;
        /// OnEnvironment is the only place in this class that writes its Value.
        /// </summary>
        public INC<EnvironmentType> Environment;

        public SettingsViewModel(IMvxLogProvider logProvider,
            IMvxNavigationService navigationService, IUserDialogs userDialogs, IAuthenticationService authenticationService)
            : base(logProvider, navigationService)
        {
            this.userDialogs = userDialogs;
            this.authenticationService = authenticationService;

            // The global setting is read once here, and after that the two copies stay in step
            // only through the chained assignments in OnEnvironment.
            Environment = new NC<EnvironmentType>(GlobalSettings.Instance.Environment);

            Title = "Settings";
        }

        public async Task OnSupport()
        {
            // Html is a resource name, not markup; OnPrivacy, OnTerms and OnHowToOrder use the
            // same pattern with a different title and resource.
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "Support",
                    Html = "Html.Support.html"
                });
        }

        public async Task OnPrivacy()
        {
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "Privacy Policy",
                    Html = "Html.PrivacyPolicy.html"
                });
        }

        public async Task OnTerms()
        {
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "Terms and Conditions",
                    Html = "Html.Terms.html"
                });
        }

        public async Task OnTutorial()
        {
            await NavigationService.Navigate<TutorialViewModel>();

        }

        public async Task OnHowToOrder()
        {
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "How to Order",
                    Html = "Html.HowToOrder.html"
                });

        }

        public void OnEnvironment()
        {
            var optionList = new List<ActionSheetOption>();
            optionList.Add(new ActionSheetOption(@"Dev", () =>
            {
                // The assignment runs right to left: DEV is stored in
                // GlobalSettings.Instance.Environment first, then copied into Environment.Value.
                // The LogOutAsync task is not awaited, so the callback returns before logout
                // completes.
                Environment.Value = GlobalSettings.Instance.Environment = EnvironmentType.DEV;
                authenticationService.LogOutAsync();
            }));
            optionList.Add(new ActionSheetOption(@"UAT", () =>
            {
                Environment.Value = GlobalSettings.Instance.Environment = EnvironmentType.UAT;
                authenticationService.LogOutAsync();
            }));
            optionList.Add(new ActionSheetOption(@"Staging", () =>
            {
                Environment.Value = GlobalSettings.Instance.Environment = EnvironmentType.STAGING;
                authenticationService.LogOutAsync();
            }));
            optionList.Add(new ActionSheetOption(@"Prod", () =>
            {
                // The option labelled Prod maps to EnvironmentType.NAKED.
                Environment.Value = GlobalSettings.Instance.Environment = EnvironmentType.NAKED;
                authenticationService.LogOutAsync();
            }));
            optionList.Add(new ActionSheetOption(@"Local", () =>
            {
                Environment.Value = GlobalSettings.Instance.Environment = EnvironmentType.LOCAL;
                authenticationService.LogOutAsync();
            }));

            var config = new ActionSheetConfig
            {
                Title = "Environment",
                Options = optionList,
                UseBottomSheet = true
            };
            // Shows the sheet and returns without waiting for a choice; every effect happens
            // inside the option callbacks above.
            userDialogs.ActionSheet(config);

        }

    }
}
