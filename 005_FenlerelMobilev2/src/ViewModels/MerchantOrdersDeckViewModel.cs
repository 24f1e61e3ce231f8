/*
 * Keeps a merchant's orders in three fixed groups (New, Preparing, Ready) and moves orders between
 * them as the merchant acts on them. When the view appears or a refresh is requested, GetOrders
 * fetches the orders from the merchant service and refills each group by status, sorted by date.
 * The positive and negative actions first change an order's status locally and send it to the
 * service. Only on success do they move the order to the neighbouring group; on failure they show
 * an alert and restore the old status. The send-message action opens a popup bound to a newly
 * constructed MerchantSendMessageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.MethodBinding;
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Responses;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;
using Rg.Plugins.Popup.Services;
using MvvmCross;
using MvvmCross.Plugin.FieldBinding;
using Acr.UserDialogs;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// Shows a list of orders for the merchant to fulfill
    /// </summary>
    public class MerchantOrdersDeckViewModel : ExtMvxNavigationViewModel
    {
        private readonly IMerchantService merchantService;
        private readonly IUserDialogs dialogs;

        /// <summary>
        /// Holds the three group objects themselves, so a refresh changes the items inside them and
        /// never replaces the list.
        /// </summary>
        public INC<ObservableRangeCollection<OrderViewGroupModel>> OrderList;

        public INC<bool> IsRefreshingOrders;

        public IMvxAsyncCommand<OrderViewModel> OnPositiveActionCommand { get; private set; }
        public IMvxAsyncCommand<OrderViewModel> OnNegativeActionCommand { get; private set; }
        public IMvxAsyncCommand<OrderViewModel> OnSendMessageCommand { get; private set; }
        public IMvxAsyncCommand<OrderViewModel> OnPrintCommand { get; private set; }

        /// <summary>
        /// These are the same instances added to OrderList, so GetOrders and MoveOrder edit them in
        /// place and the bound list shows the change without being rebuilt.
        /// </summary>
        private OrderViewGroupModel newOrders;
        private OrderViewGroupModel preparingOrders;
        private OrderViewGroupModel readyOrders;
                   
        public MerchantOrdersDeckViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IUserDialogs dialogs,
            IMerchantService merchantService)
            : base(logProvider, navigationService)
        {
            this.merchantService = merchantService;
            this.dialogs = dialogs;

            OrderList = new NC<ObservableRangeCollection<OrderViewGroupModel>>(new ObservableRangeCollection<OrderViewGroupModel>());

            // To preserve order
            newOrders = new OrderViewGroupModel() { Name = "New" };
            preparingOrders = new OrderViewGroupModel() { Name = "Preparing" };
            readyOrders = new OrderViewGroupModel() { Name = "Ready" };
            // Adding the groups in this order fixes the display sequence New, Preparing, Ready,
            // and nothing later removes or re-adds them.
            OrderList.Value.AddRange(new OrderViewGroupModel[] { newOrders, preparingOrders, readyOrders });

            IsRefreshingOrders = new NC<bool>();

            NavBarBackButtonVisible = false;
            OnPositiveActionCommand = new MvxAsyncCommand<OrderViewModel>(OnPositiveAction);
            OnNegativeActionCommand = new MvxAsyncCommand<OrderViewModel>(OnNegativeAction);
            OnSendMessageCommand = new MvxAsyncCommand<OrderViewModel>(OnSendMessage);

        }
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // MvxNotifyTask starts GetOrders without awaiting it, and any exception it throws goes
            // to OnMvxNotifyTaskException to be logged instead of escaping ViewAppearing.
            MvvmCross.ViewModels.MvxNotifyTask.Create(GetOrders, OnMvxNotifyTaskException);
        }
        
        public async Task GetOrders()
        {
            // Set before the fetch and cleared in the finally block, so the refresh indicator
            // stops even when the service call throws.
            IsRefreshingOrders.Value = true;

            try
            {
                var orders = await merchantService.GetOrders();

                // Orders in any other status, such as Completed or Rejected, match no group and
                // drop out of the deck. For example, statuses Placed, Placed, Accepted, Completed
                // and Rejected give New two items, Preparing one and Ready none.
                newOrders.ReplaceRange(orders
                    .Where(item => item.Status == (int)OrderStatus.Placed)
                    .OrderBy(item => item.Date));
                preparingOrders.ReplaceRange(orders
                    .Where(item => item.Status == (int)OrderStatus.Accepted)
                    .OrderBy(item => item.Date));
                readyOrders.ReplaceRange(orders
                    .Where(item => item.Status == (int)OrderStatus.Done)
                    .OrderBy(item => item.Date));

                // This count includes orders that landed in no group.
                Log.Trace($"Found {orders.Count} orders");
            }
            finally
            {
                IsRefreshingOrders.Value = false;
            }
        }
        
        /// <summary>
        /// Starts the same background reload as ViewAppearing. A call made while a fetch is running
        /// starts a second one, and whichever finishes last decides the group contents.
        /// </summary>
        public void RefreshOrders()
        {
            MvvmCross.ViewModels.MvxNotifyTask.Create(GetOrders, OnMvxNotifyTaskException);
        }
        private void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
        }

        /// <summary>
        /// Moves an order one step forward: Placed becomes Accepted (New to Preparing), Accepted
        /// becomes Done (Preparing to Ready), and Done becomes Completed (removed from Ready). It
        /// returns false for a null order or any other status.
        /// </summary>
        private async Task<bool> OnPositiveAction(OrderViewModel order)
        {
            if (order == null)
            {
                return false;
            }

            bool updated = false;
            // Captured before the switch so that a failed update can roll back the local status
            // change.
            OrderStatus previousStatus = (OrderStatus)order.Status;
            switch ((OrderStatus)order.Status)
            {
                case OrderStatus.Placed:
                    // Accept order
                    order.Status = (int)OrderStatus.Accepted;
                    // The status is set on the object before the call because UpdateOrderStatus
                    // receives the order itself; its bool result decides whether the order moves.
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        // The move is started and not awaited, so the command can return before
                        // the order changes group.
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, newOrders, preparingOrders));
                    }
                    else
                    {
                        dialogs.Alert("Could not accept order!");
                    }
                    break;
                case OrderStatus.Accepted:
                    // Mark order as done
                    order.Status = (int)OrderStatus.Done;
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, preparingOrders, readyOrders));
                    }
                    else
                    {
                        dialogs.Alert("Could not mark order as ready!");
                    }
                    break;
                case OrderStatus.Done:
                    // Mark as complete
                    order.Status = (int)OrderStatus.Completed;
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        // A null target removes the order from Ready without adding it anywhere.
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, readyOrders, null));
                    }
                    else
                    {
                        dialogs.Alert("Could not mark order as completed!");
                    }
                    break;
                default:
                    break;
            }

            if (!updated)
            {
                // On failure this restores the status that was set before the call. In the default
                // case the status never changed, so the same value is written back.
                order.Status = (int)previousStatus;
            }
            return updated;
        }

        /// <summary>
        /// Task.Yield lets the removal and addition run after the caller has resumed. Add puts the
        /// order at the end of the target group, so it stays out of date order until the next
        /// GetOrders. For example, an accepted order becomes the last item in Preparing even if it
        /// is older than the others.
        /// </summary>
        private async Task MoveOrder(OrderViewModel order, 
            ObservableRangeCollection<OrderViewModel> from, ObservableRangeCollection<OrderViewModel> to)
        {
            await Task.Yield();
            from?.Remove(order);
            to?.Add(order);
        }
        /// <summary>
        /// Moves an order one step back: Placed becomes Rejected (removed from New), Accepted
        /// becomes Placed (back to New), and Done becomes Accepted (back to Preparing). Any other
        /// status leaves the order unchanged and returns false.
        /// </summary>
        private async Task<bool> OnNegativeAction(OrderViewModel order)
        {
            bool updated = false;
            OrderStatus previousStatus = (OrderStatus)order.Status;
            switch ((OrderStatus)order.Status)
            {
                case OrderStatus.Placed:
                    // Reject the order
                    order.Status = (int)OrderStatus.Rejected;
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        // A null target drops the rejected order from the deck entirely.
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, newOrders, null), OnMvxNotifyTaskException);
                    }
                    else
                    {
                        dialogs.Alert("Could not reject order!");
                    }
                    break;
                case OrderStatus.Accepted:
                    // Un-accept order
                    order.Status = (int)OrderStatus.Placed;
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, preparingOrders, newOrders));
                    }
                    else
                    {
                        dialogs.Alert("Could not un-accept order!");
                    }
                    break;
                case OrderStatus.Done:
                    // Not-done order (return to preparing)
                    order.Status = (int)OrderStatus.Accepted;
                    updated = await merchantService.UpdateOrderStatus(order);
                    if (updated)
                    {
                        MvvmCross.ViewModels.MvxNotifyTask.Create(MoveOrder(order, readyOrders, preparingOrders));
                    }
                    else
                    {
                        dialogs.Alert("Could not return order to preparing!");
                    }
                    break;
                default:
                    break;
            }

            if (!updated)
            {
                // This uses the same rollback as the positive action, so the local status matches
                // the server's after a failed update.
                order.Status = (int)previousStatus;
            }
            return updated;
        }


        private async Task<bool> OnSendMessage(OrderViewModel order)
        {
            // The view model is built through the IoC container so its constructor dependencies
            // are resolved, and it is then given the order before it is bound to the page.
            var viewModel = Mvx.IoCProvider.IoCConstruct<MerchantSendMessageViewModel>();
            viewModel.Prepare(order);
            var page = new MerchantSendMessagePage()
            {
                BindingContext = viewModel
            };

            // The popup is pushed directly through the popup service, not the MvvmCross navigation
            // service, and the method returns true once the push completes.
            await PopupNavigation.Instance.PushAsync(page, true);
            return true;
        }
    }
}
