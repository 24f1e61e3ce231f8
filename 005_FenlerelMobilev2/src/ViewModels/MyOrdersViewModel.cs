/*
 * Shows the user's orders in four groups (Tickets, Pending, Completed, Rejected) held in one
 * observable collection for binding. A refresh fetches orders when the user is logged in, or uses
 * an empty list otherwise. It then splits the orders by delivery type and status, sorts each part
 * newest first, and replaces each group's contents in place. Refreshes run when the view appears
 * and on a 30-second timer that is enabled only while the page is visible. A flag lets only one
 * refresh run at a time. Deleting asks for confirmation, removes the order on the server, then
 * removes it from the local groups.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Behaviours;
using System.Linq;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Message = Fenlerel.Common.DomainClasses.Interfaces.Mobile.Message;


using Xamarin.Forms;

using DuoVia.FuzzyStrings;

using AutoMapper;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Views;

using System.Timers;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MyOrdersViewModel : ExtMvxNavigationViewModel
    {
        private readonly ICartService cartService;
        private readonly IUserDialogs dialogs;
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IVenueService venueService;
        private readonly ILocationService locationService;
        private MvxSubscriptionToken authenticationMessageToken;

        /// <summary>
        /// The four groups are created once and never replaced; refreshes swap only their contents,
        /// so the bound collection keeps the same group objects.
        /// </summary>
        private OrderGroupViewModel pendingOrders;
        private OrderGroupViewModel completedOrders;
        private OrderGroupViewModel rejectedOrders;
        private OrderGroupViewModel ticketOrders;

        /// <summary>
        /// True while RefreshOrders runs, so a timer tick during a manual refresh returns
        /// immediately instead of fetching twice.
        /// </summary>
        private bool refreshingOrders;

        public INC<MvxObservableCollection<OrderGroupViewModel>> OrderList;
        public INC<bool> IsRefreshingOrders;
        public IMvxAsyncCommand<OrderViewModel> OnDeleteOrderCommand { get; private set; }
        public INC<bool> IsLoggedIn = new NC<bool>();

        public MyOrdersViewModel(IMvxLogProvider logProvider, ICartService cartService, IMvxNavigationService navigationService, IUserDialogs dialogs, IAuthenticationService authenticationService, IMvxMessenger messenger, IVenueService venueService, ILocationService locationService) : base(logProvider, navigationService)
        {
            this.cartService = cartService;
            this.dialogs = dialogs;
            this.authenticationService = authenticationService;
            this.messenger = messenger;
            this.venueService = venueService;
            this.locationService = locationService;

            OnDeleteOrderCommand = new MvxAsyncCommand<OrderViewModel>(OnDeleteOrder);

            pendingOrders = new OrderGroupViewModel()
            {
                Name = "Pending"
            };

            completedOrders = new OrderGroupViewModel()
            {
                Name = "Completed"
            };

            rejectedOrders = new OrderGroupViewModel()
            {
                Name = "Rejected"
            };

            ticketOrders = new OrderGroupViewModel()
            {
                Name = "Tickets"
            };

            IsRefreshingOrders = new NC<bool>();
            // The display order is fixed here: Tickets, Pending, Completed, Rejected.
            OrderList = new NC<MvxObservableCollection<OrderGroupViewModel>>(new MvxObservableCollection<OrderGroupViewModel>());
            OrderList.Value.AddRange(new OrderGroupViewModel[] {
                    ticketOrders,
                    pendingOrders,
                    completedOrders,
                    rejectedOrders,
                });

            // 30000 ms is 30 seconds. AutoReset repeats the tick, but the timer stays off until
            // ViewAppeared enables it.
            refreshTimer = new Timer(30000);
            refreshTimer.AutoReset = true;
            refreshTimer.Elapsed += RefreshTimerElapsed;
            refreshTimer.Enabled = false;

            Title = "My Orders";
            NavBarBackButtonVisible = false;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            IsLoggedIn.Value = authenticationService.IsLoggedIn;
            authenticationMessageToken = messenger.Subscribe<AuthenticationMessage>(OnAuthentication);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
 
            // The spinner is shown only when no refresh is already running. OnRefreshOrders is
            // still called, and RefreshOrders returns at once if busy.
            if (!refreshingOrders)
            {
                IsRefreshingOrders.Value = true;
            }

            OnRefreshOrders();
            // With no SynchronizingObject set, System.Timers raises Elapsed on a thread-pool
            // thread.
            refreshTimer.Enabled = true;
        }

        Timer refreshTimer;

        private void RefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            OnRefreshOrders();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            messenger.Unsubscribe<AuthenticationMessage>(authenticationMessageToken);
            refreshTimer.Enabled = false;
        }

        public void OnAuthentication(AuthenticationMessage message)
        {
            IsLoggedIn.Value = authenticationService.IsLoggedIn;
        }

        async Task RefreshOrders()
        {
            // A single flag check with no lock. The try/finally below always clears it.
            if (refreshingOrders) return;
            refreshingOrders = true;
            try
            {
                List<OrderViewModel> items;
                if (authenticationService.IsLoggedIn)
                {
                    items = await cartService.GetOrders();
                }
                else
                {
                    // When logged out, every group is emptied.
                    items = new List<OrderViewModel>();
                }


                // -> Tickets
                // Pending
                var ticketPendingOrders = items
                    .Where(item => item.DeliveryType == Common.DomainClasses.OrderDelivery.Ticket.ToString() &&
                    item.Status != Common.DomainClasses.OrderState.Rejected &&
                    item.Status != Common.DomainClasses.OrderState.TimedOut)
                    .OrderByDescending(item => item.Date);

                var normalPendingAndCompletedOrders = items
                    .Where(item => item.DeliveryType != Common.DomainClasses.OrderDelivery.Ticket.ToString() ||
                    item.Status == Common.DomainClasses.OrderState.Rejected ||
                    item.Status == Common.DomainClasses.OrderState.TimedOut)
                    .OrderByDescending(item => item.Date);

                // Replacing from index 0 for the group's whole count clears the old entries and
                // inserts the new ones.
                ticketOrders.ReplaceRange(ticketPendingOrders, 0, ticketOrders.Count);

                // The LINQ queries are deferred, so the list is filtered and sorted again for each
                // group. A non-ticket order whose status is none of Received, Preparing,
                // ReadyForCollection, Collected, PaymentFailed, Rejected or TimedOut appears in no
                // group.
                var pending = normalPendingAndCompletedOrders.Where(item => item.Status == Common.DomainClasses.OrderState.Received ||
                    item.Status == Common.DomainClasses.OrderState.Preparing ||
                    item.Status == Common.DomainClasses.OrderState.ReadyForCollection);

                pendingOrders.ReplaceRange(pending, 0, pendingOrders.Count);

                var completed = normalPendingAndCompletedOrders.Where(item => item.Status == Common.DomainClasses.OrderState.Collected ||
                    item.Status == Common.DomainClasses.OrderState.PaymentFailed);

                completedOrders.ReplaceRange(completed, 0, completedOrders.Count);

                var rejected = normalPendingAndCompletedOrders.Where(item => item.Status == Common.DomainClasses.OrderState.Rejected ||
                    item.Status == Common.DomainClasses.OrderState.TimedOut);

                rejectedOrders.ReplaceRange(rejected, 0, rejectedOrders.Count);
            }
            finally
            {
                // Runs even when the fetch throws, so a failed refresh hides the spinner and does
                // not block later refreshes. The exception still reaches MvxNotifyTask, which logs
                // it.
                IsRefreshingOrders.Value = false;
                refreshingOrders = false;
            }
        }

        public async Task OnDeleteOrder(OrderViewModel order)
        {
            if (await dialogs.ConfirmAsync("Are you sure you want to delete this order?", "Delete Order"))
            {
                // OrderEntityID is parsed with new Guid(string), which throws on a malformed
                // value.
                if (await cartService.DeleteOrder(new Guid(order.OrderEntityID)))
                {
                    // The order is removed from every group since only one holds it.
                    ticketOrders.Remove(order);
                    pendingOrders.Remove(order);
                    completedOrders.Remove(order);
                    rejectedOrders.Remove(order);
                }
                else
                {
                    await dialogs.AlertAsync("Could not delete order.", "Error");
                }
            }
        }

        public async Task OnLogIn()
        {
            await SetTab("Account", true);
        }

        public void OrderSelected(OrderViewModel order)
        {
            // Not awaited. The bundle carries Root=AccountViewModel, and reordering is allowed
            // from the details page.
            NavigationService.Navigate<OrderDetailsViewModel, OrderDetailsViewModel.OrderDetailsParams>(
              new OrderDetailsViewModel.OrderDetailsParams()
              {
                  Order = new Guid(order.OrderEntityID),
                  AllowReorder = true
              }, new MvxBundle(new Dictionary<string, string>() {
                     { "Root", "AccountViewModel" }
              }));
        }

        public void OnRefreshOrders()
        {
            // Returns without waiting. Errors from RefreshOrders are passed to
            // OnMvxNotifyTaskException and only logged.
            MvxNotifyTask.Create(RefreshOrders, OnMvxNotifyTaskException);
        }

        void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
        }
    }
}
