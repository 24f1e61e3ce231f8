/*
 * Shows one order, reloads it from the cart service every 30 seconds while the page is visible,
 * and can rebuild a cart from it for re-ordering. Prepare stores the order id and the re-order
 * flag, Initialize loads the order once, and the timer repeats that load through the same guarded
 * RefreshOrder. OrderChanged is hooked to Order.Changed and fills the delivery label, location and
 * collection time from the order's delivery type. Reorder checks the terminal, venue and event,
 * refills the cart and then pushes the Home tab and the event, collection point, terminal and
 * summary pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Xamarin.Forms.Extensions;
using System.Timers;
using EventResponse = Fenlerel.Common.DomainClasses.Interfaces.Mobile.EventResponse;
using VenueResponse = Fenlerel.Common.DomainClasses.Interfaces.Mobile.VenueResponse;
using Terminal = Fenlerel.Common.DomainClasses.Terminal;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Common.DataEntities;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.ViewModels
{
	public class OrderDetailsViewModel : ExtMvxNavigationViewModel<OrderDetailsViewModel.OrderDetailsParams, bool>
	{
		readonly ICartService cartService;
		readonly IUserDialogs dialogs;
		readonly IVenueService venueService;

        /// <summary>
        /// Repeats every 30 seconds while enabled, but it is enabled only between ViewAppeared and
        /// ViewDisappearing and is switched off during OnReorder.
        /// </summary>
        Timer refreshTimer;

		/// <summary>
		/// Set once in Prepare and read by every RefreshOrder call.
		/// </summary>
		Guid orderId;

		/// <summary>
		/// Lets a refresh that starts while another is still awaiting GetOrder return at once, so
		/// timer ticks do not start overlapping fetches.
		/// </summary>
		bool refreshingOrders = false;

		#region "Bound properties"

		public INC<OrderViewModel> Order;
		public INC<string> Location;
		public INC<string> CollectionTime;
		public INC<string> DeliveryDescription;

		/// <summary>
		/// Starts false, takes the caller's value in Prepare, and RefreshOrder can only turn it
		/// off, for pre-orders, never back on.
		/// </summary>
		public INC<bool> AllowReorder = new NC<bool>(false);

		public INC<string> ThankYouDescription;

		public INC<string> CustomOption;
		public INC<string> PromotionCode;

		#endregion


		public OrderDetailsViewModel(IMvxLogProvider logProvider, ICartService cartService, IMvxNavigationService navigationService,
									 IUserDialogs dialogs, IVenueService venueService)
			: base(logProvider, navigationService)
		{
			this.cartService = cartService;
			this.dialogs = dialogs;
			this.venueService = venueService;

			ClosePageOnLogout = true;

			Location = new NC<string>();
			CollectionTime = new NC<string>();
			DeliveryDescription = new NC<string>();

			Order = new NC<OrderViewModel>();
			// Subscribed before any order is loaded, so the first load in Initialize already fills
			// the location fields.
			Order.Changed += OrderChanged;

			ThankYouDescription = new NC<string>();

			CustomOption = new NC<string>();
			PromotionCode = new NC<string>();


			refreshTimer = new Timer(30000)
			{
				AutoReset = true
			};

			refreshTimer.Elapsed += RefreshTimerElapsed;
			// Stays off until the view appears.
			refreshTimer.Enabled = false;

			Title = "Order Details";
		}

		#region "Events"

		void OrderChanged(object sender, EventArgs e)
		{
			UpdateLocation();
		}

		void RefreshTimerElapsed(object sender, EventArgs e)
		{
			// Elapsed cannot await, so the refresh task is handed to MvxTaskCreate instead.
			MvxTaskCreate(RefreshOrder());
		}

		#endregion

		#region "Overrides"

		public override void ViewAppeared()
		{
			base.ViewAppeared();

			refreshTimer.Enabled = true;
		}

		public override void ViewDisappearing()
		{
			base.ViewDisappearing();

			refreshTimer.Enabled = false;
		}

		public override void Prepare(OrderDetailsParams parameter)
		{
			base.Prepare();

			orderId = parameter.Order;
			// Initial value only; a pre-order found by RefreshOrder overrides it to false.
			AllowReorder.Value = parameter.AllowReorder;
		}

		public override async Task Initialize()
		{
			// The order is fetched before base initialization completes, so the page starts with
			// data whenever GetOrder returns one.
			await RefreshOrder();

			await base.Initialize();
		}

		#endregion

		#region  "Non-public methods"

		void CreateThankYouDescription()
		{
			ThankYouDescription.Value = Order.Value.EmailContent;
		}

		async Task RefreshOrder()
		{
			if (refreshingOrders)
				return;

			refreshingOrders = true;

			try
			{
				// A null result leaves the previous order and all bound fields unchanged.
				var orderModel = await cartService.GetOrder(orderId);

				if (orderModel != null)
				{
					// This assignment is the change that OrderChanged observes, which recomputes
					// the location fields.
					Order.Value = orderModel;

					if (orderModel.IsPreOrder)
					{
						AllowReorder.Value = false;
					}

					CreateThankYouDescription();

					CustomOption.Value = orderModel.CustomOption;
					PromotionCode.Value = orderModel.PromotionCode;
				}
			}
			finally
			{
				// Clears the guard even when GetOrder throws; otherwise every later refresh would
				// return early.
				refreshingOrders = false;
			}
		}

		#endregion

		#region "Public methods"

		public async Task OnReorder()
		{
			// The timer stays off during reorder so a refresh cannot replace Order while it is
			// being copied into the cart, and comes back on only if this page is still shown: a
			// re-order that opens the menu and summary has hidden it.
			refreshTimer.Enabled = false;
			try
			{
				await Reorder(Order.Value);
			}
			finally
			{
				refreshTimer.Enabled = ViewModelVisible;
			}
		}

		/// <summary>
		/// Returns false and shows an alert at the first check that fails: terminal, venue, event,
		/// event terminal or products. Every exit hides the loading dialog first, also a call that
		/// throws.
		/// </summary>
		public async Task<bool> Reorder(OrderViewModel order)
		{
			dialogs.ShowLoading("Processing");

			try
			{
				var terminal = await cartService.GetTerminalById(order.TerminalEntityID.ToString());
				if (terminal == null)
				{
					dialogs.HideLoading();
					await dialogs.AlertAsync("Venue is no longer available for re-ordering!", "Re-order", "Cancel");
					return false;
				}

				// The venue is found by matching the terminal's VenueEntityID within the list
				// returned for these fixed arguments.
				var venues = await venueService.GetVenues(52.4862, 1.8904);
				var venueResponse = venues?.FirstOrDefault(item => item.Id == terminal.VenueEntityID);
				if (venueResponse == null)
				{
					dialogs.HideLoading();
					await dialogs.AlertAsync("Venue is no longer available for re-ordering!", "Re-order", "Cancel");
					return false;
				}

				EventResponse eventResponse = null;
				IList<Terminal> eventTerminals = null;

				// Event checks run only for a non-empty event id; otherwise eventResponse and
				// eventTerminals stay null and the later navigation treats the order as
				// venue-only.
				if (order.EventEntityID != null)
				{
					if (order.EventEntityID != null && order.EventEntityID != Guid.Empty)
					{
						var events = await cartService.GetEvents(venueResponse.Id.ToString());

						eventResponse = events?.FirstOrDefault(item => item.EventEntityID == order.EventEntityID.Value);


						if (eventResponse == null)
						{
							dialogs.HideLoading();
							await dialogs.AlertAsync("Event is no longer available for re-ordering!", "Re-order", "Cancel");
							return false;
						}

						// Availability is judged against the device's local time.
						var isEventOpen = ScheduleInstance.GetScheduleAvailability(eventResponse.ScheduleInstances,
																				   DateTime.Now) == ScheduleAction.Open;

						eventTerminals = await cartService.GetTerminalsForEvent(eventResponse.EventEntityID.ToString());

						// Fails on an empty terminal list, on the order's terminal missing from
						// it, or on a closed event; an open event with terminals A and B still
						// fails an order placed at terminal C.
						if (eventTerminals == null || eventTerminals.Count == 0 ||
							eventTerminals.FirstOrDefault(term => term.TerminalEntityID == terminal.TerminalEntityID) == null ||
							!isEventOpen)
						{
							dialogs.HideLoading();
							await dialogs.AlertAsync("Event is no longer available for re-ordering!", "Re-order", "Cancel");
							return false;
						}
					}
				}


				// The terminal's cart is emptied first so the re-ordered items are not merged with
				// earlier ones.
				cartService.ClearCart(order.TerminalEntityID);

				var cart = cartService.GetCart(terminal);

				// A false result clears the products again so no partial cart is left behind.
				if (!await cartService.PopulateFromOrderViewModel(cart, order))
				{
					//Empty cart
					cart.ClearAllProducts();

					dialogs.HideLoading();
					await dialogs.AlertAsync("Identical products are not available for re-ordering!", "Re-order", "Cancel");
					return false;
				}

				//Switch to Home tab
				await SetTab("Home", true);

				// An event page opens when the venue has events or always shows them, and the
				// collection point page only when that event has more than one terminal; otherwise
				// the collection point opens only when the venue has more than one terminal. The
				// terminal and summary pages always follow, each given just the order's terminal.
				if (venueResponse.EventCount > 0 || venueResponse.AlwaysShowEvents)
				{
					//Show event
					await NavigationService.Navigate<EventViewModel, VenueResponse>(venueResponse);

					//Show collection point
					if (eventResponse != null && eventTerminals != null && eventTerminals.Count > 1)
					{
						await NavigationService.Navigate<CollectionPointViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
						{
							Venue = venueResponse,
							EventGuid = order.EventEntityID
						});
					}
				}
				else
				{
					//Show venue
					if (venueResponse != null)
					{
						//Show collection point
						if (venueResponse.TerminalCount > 1)
						{
							await NavigationService.Navigate<CollectionPointViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
							{
								Venue = venueResponse,
								EventGuid = order.EventEntityID
							});
						}
					}
				}

				//Show terminal
				await NavigationService.Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
				{
					Venue = venueResponse,
					Terminals = new[] { terminal }.ToList(),
					EventGuid = order.EventEntityID
				});

				// eventResponse is null here for orders without an event.
				await NavigationService.Navigate<OrderSummaryViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
				{
					Venue = venueResponse,
					EventGuid = order.EventEntityID,
					Terminals = new[] { terminal }.ToList(),
					EventResponse = eventResponse
				});

				dialogs.HideLoading();

				return true;
			}
			catch
			{
				dialogs.HideLoading();
				throw;
			}
		}

		void UpdateLocation()
		{
			if (Order != null)
			{
				// DeliveryType is a string parsed by member name, so "Seat" selects the Seat case;
				// a name matching no member makes Enum.Parse throw.
				switch ((OrderDelivery)Enum.Parse(typeof(OrderDelivery), Order.Value.DeliveryType))
				{
					case OrderDelivery.Table:
						DeliveryDescription.Value = "Delivering to";
						Location.Value = "Table " + Order.Value.TableNumber;
						break;

					case OrderDelivery.Seat:
						DeliveryDescription.Value = "Delivering to";
						Location.Value = "Seat " + Order.Value.SeatNumber;
						break;

					case OrderDelivery.Address:
						DeliveryDescription.Value = "Delivering to";
						Location.Value = Order.Value.DeliveryAddress;
						break;

					case OrderDelivery.Room:
						DeliveryDescription.Value = "Delivering to";
						Location.Value = "Room " + Order.Value.Room;
						break;

					case OrderDelivery.CollectionPoint:
						// Only pre-orders with a delivery time set location and time;
						// DeliveryDescription is not set here and keeps its previous value.
						if (Order.Value.IsPreOrder && Order.Value.PreOrderDeliveryTime.HasValue)
						{
							Location.Value = Order.Value.Terminal;
							// RFC 1123 text ("r") without its "GMT", as the time shown is local.
							CollectionTime.Value = Order.Value.PreOrderDeliveryTime.Value.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss");
						}
						break;

					case OrderDelivery.ServicePoint:
					case OrderDelivery.CounterService:

						// InstantPay orders read "Payment to", all others "Collection from".
						if (Order.Value.InstantPay)
							DeliveryDescription.Value = "Payment to";
						else
							DeliveryDescription.Value = "Collection from";

						// The terminal is the location either way; CollectionTime is set only for
						// timed pre-orders and otherwise keeps its previous value.
						if (Order.Value.IsPreOrder && Order.Value.PreOrderDeliveryTime.HasValue)
						{
							Location.Value = Order.Value.Terminal;
							// A stored 14:30 UTC on a device at UTC+1 shows as 15:30:00.
							CollectionTime.Value = Order.Value.PreOrderDeliveryTime.Value.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss");
						}
						else
						{
							Location.Value = Order.Value.Terminal;
						}


						break;

					case OrderDelivery.PTicket:
						DeliveryDescription.Value = "Ticket from";
						Location.Value = Order.Value.Terminal;
						break;

					// Other delivery types show the venue name and leave DeliveryDescription as it
					// was.
					default:
						Location.Value = Order.Value.Venue;
						break;
				}
			}
		}

		#endregion

		public override async Task OnBackButtonPressed()
		{
			// Closes this page with the result true.
			await NavigationService.Close(this, true);
		}

		/// <summary>
		/// Navigation parameter read by Prepare: the id of the order to load and whether
		/// re-ordering starts allowed.
		/// </summary>
		public class OrderDetailsParams
		{
			public Guid Order { get; set; }

			public bool AllowReorder { get; set; }
		}
	}
}
