/*
 * Root tabbed page whose tab set is built by the view model and can be swapped at runtime. On its
 * first appearance it asks the view model to show the initial tabs. Afterwards, each
 * MerchantServicesMessage from the MvvmCross messenger clears every tab and rebuilds the set
 * through either the merchant command or the initial command.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Root, NoHistory = false, WrapInNavigationPage = false)]
    public partial class MainTabbedPage : MvxTabbedPage<MainTabbedViewModel>
    {
        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Stays true until the first OnAppearing, so the initial tabs are requested once even when
        /// the page appears again later.
        /// </summary>
        private bool firstTime = true;
        private readonly IAuthenticationService authenticationService;
        /// <summary>
        /// Kept in a field because the MvvmCross messenger holds subscriptions weakly by default; a
        /// collected token would silently stop message delivery.
        /// </summary>
        private MvxSubscriptionToken merchantServicesSubscription;

        public MainTabbedPage()
        {
            messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            authenticationService = Mvx.IoCProvider.Resolve<IAuthenticationService>();
            InitializeComponent();

            // Subscribe to messages
            merchantServicesSubscription = messenger.Subscribe<MerchantServicesMessage>(OnMerchantServicesMessage);

            // On Android the tab bar sits at the bottom and swipe paging is off, so tabs change
            // only by tapping.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            On<Android>().SetIsSwipePagingEnabled(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (firstTime == true )
            {
                ViewModel.ShowInitialViewModelsCommand.ExecuteAsync();
                firstTime = false;
            }
        }

        private void OnMerchantServicesMessage(MerchantServicesMessage message)
        {
            switch (message.Reason)
            {
                case MerchantServicesMessage.ReasonCode.EnableMerchantServices:
                    // Emptying Children first makes the command's tabs replace the current set
                    // instead of being appended to it.
                    while (Children.Count > 0)
                    {
                        Children.RemoveAt(0);
                    }
                    ViewModel.ShowMerchantViewModelsCommand.ExecuteAsync();
                    break;
                case MerchantServicesMessage.ReasonCode.DisableMerchantServices:
                    while (Children.Count > 0)
                    {
                        Children.RemoveAt(0);
                    }
                    ViewModel.ShowInitialViewModelsCommand.ExecuteAsync();
                    break;
            }
        }
    }
}
