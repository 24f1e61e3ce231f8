/*
 * Hosts the app's main tabs and switches between a customer tab set and a merchant tab set,
 * tracked in merchantMode. Showing the customer tabs first applies the cached remote configuration
 * and restores the session. It then opens four tabs at once and fetches the latest configuration
 * in the background. A push notification that carries an order ID is offered as a dialog that can
 * open that order in the My Orders tab, but only outside merchant mode. On resume, the
 * authentication service rechecks the login.
 */
using MvvmCross;
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Acr.UserDialogs;
using Fenlerel.Legacy.Common.AppSettings;
using Fenlerel.Common.Models;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MainTabbedViewModel : ExtMvxNavigationViewModel
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IPushNotificationService pushNotificationService;
        private readonly IUserDialogs dialogs;
        /// <summary>
        /// The token is kept in a field because MvvmCross messenger subscriptions are weak by
        /// default and end once their token is collected. The subscription is made in the
        /// constructor and is not removed here.
        /// </summary>
        private MvxSubscriptionToken pushNotificationMessageSubscription;
        /// <summary>
        /// This is false after the customer tabs are shown and true after the merchant tabs are
        /// shown. While it is true, push notification dialogs are suppressed.
        /// </summary>
        private bool merchantMode;
        private readonly IRemoteConfigService remoteConfigService;

        public MainTabbedViewModel(IAuthenticationService authenticationService, IMvxLogProvider logProvider, IMvxNavigationService navigationService, IMvxMessenger messenger, IPushNotificationService pushNotificationService, IUserDialogs userDialogs, IRemoteConfigService remoteConfigService) : base(logProvider, navigationService)
        {
            this.authenticationService = authenticationService;
            this.messenger = messenger;
            this.pushNotificationService = pushNotificationService;
            this.dialogs = userDialogs;
            this.remoteConfigService = remoteConfigService;

            this.pushNotificationMessageSubscription = this.messenger.Subscribe<PushNotificationMessage>(async x => { await OnPushNotificationMessage(x); });

            this.ShowInitialViewModelsCommand = new MvxAsyncCommand(this.ShowInitialViewModels);
            this.ShowMerchantViewModelsCommand = new MvxAsyncCommand(this.ShowMerchantViewModels);
        }

        public IMvxAsyncCommand ShowInitialViewModelsCommand { get; private set; }
        public IMvxAsyncCommand ShowMerchantViewModelsCommand { get; private set; }

        /// <summary>
        /// Initialize the viewmodel
        /// </summary>
        /// <returns>The awaitable task</returns>
        public override async Task Initialize()
        {
            // Call the base initialize
            await base.Initialize();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
        }

        public override void OnLifecycleMessage(LifecycleMessage message)
        {
            base.OnLifecycleMessage(message);

            if (message.Reason == LifecycleMessage.ReasonCode.Resume)
            {
                this.authenticationService.CheckAuthenticationOnResume();
            }
        }

        private async Task ShowInitialViewModels()
        {
            // The cached configuration is applied before the session is restored and the tabs
            // open, so the tabs start with the cached settings.
            await remoteConfigService.LoadCachedConfiguration();
            GlobalSettings.Instance.UpdateConfiguration(remoteConfigService.Configuration);

            await this.authenticationService.RestoreSession();

            // Show the main tabs
            await Task.WhenAll(NavigationService.Navigate<HomeViewModel>(), NavigationService.Navigate<MyOrdersViewModel>(), NavigationService.Navigate<RewardZViewModel>(), NavigationService.Navigate<AccountViewModel>());
            this.merchantMode = false;

            // The fetch is started without awaiting so the tabs are not held up. Its result is not
            // passed to GlobalSettings in this method, and a failure is only logged by
            // OnMvxNotifyTaskException.
            MvxNotifyTask.Create(this.DownloadConfig, this.OnMvxNotifyTaskException);
        }

        private async Task DownloadConfig()
        {
           await remoteConfigService.FetchLatestConfiguration();
        }

        private async Task ShowMerchantViewModels()
        {
            await Task.WhenAll(
                NavigationService.Navigate<MerchantViewModel>(),
                NavigationService.Navigate<MerchantOrdersDeckViewModel>());

            this.merchantMode = true;
        }

        private async Task OnPushNotificationMessage(PushNotificationMessage obj)
        {
            if (obj.Reason == PushNotificationMessage.ReasonCode.NewMessage && !this.merchantMode)
            {
                // A missing key, or a value that is not a string, leaves the title, body or order
                // ID null.
                obj.Data.TryGetValue("title", out object t);
                var title = t as string;

                obj.Data.TryGetValue("body", out object b);
                var body = b as string;

                obj.Data.TryGetValue("orderEntityID", out object strOrderGuid);
                var orderEntityId = strOrderGuid as string;

                // Notifications without an order ID are ignored. A missing title or body becomes
                // an empty string for the dialog.
                if (!string.IsNullOrEmpty(orderEntityId))
                {
                    if (title == null) title = "";
                    if (body == null) body = "";

                    var viewOrder = await this.dialogs.ConfirmAsync(new ConfirmConfig
                    {
                        Title = title,
                        Message = body,
                        OkText = "View Order",
                        CancelText = "Close"
                    });

                    if (viewOrder)
                    {
                        await SetTab("My Orders", false);

                        // new Guid expects orderEntityID in a Guid format, such as 32 hex digits
                        // with hyphens, and throws a FormatException otherwise.
                        await NavigationService.Navigate<OrderDetailsViewModel, OrderDetailsViewModel.OrderDetailsParams>(
                            new OrderDetailsViewModel.OrderDetailsParams()
                            {
                                Order = new Guid(orderEntityId)
                            });
                    }
                }
            }
        }

        private void OnMvxNotifyTaskException(Exception exception)
        {
            // Only the exception message is logged; the stack trace is not kept.
            Log.Error(exception.Message);
        }
    }
}
