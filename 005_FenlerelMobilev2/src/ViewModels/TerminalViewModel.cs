/*
 * Drives the menu screen for one venue terminal. It loads the terminal's menu and keeps two
 * parallel lists of groups that share the same product items: one with every product, and one that
 * holds products only for expanded groups. From these it projects a filtered list into MenuList
 * for binding. Schedule instances from the venue and the terminal decide which groups and products
 * are closed or hidden, and these are re-evaluated on appearing, on resume, in Update and after
 * every schedule refresh. Cart messages keep quantities, the total and the empty flag in step with
 * the cart service. Prepare runs before Initialize, and the menuDirty, LoadingMenu and
 * updatingSchedules flags keep menu loads and schedule refreshes from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.FieldBinding;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Contracts;

using Fenlerel.Mobile.v2.Views;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;

namespace Fenlerel.Mobile.v2.ViewModels {
	public class TerminalViewModel : ExtMvxNavigationViewModel<VenueTerminalSelectionModel> {
		readonly IMvxLog log;
		readonly ICartService cartService;
		readonly IPopupNavigation popupNavigation;
		readonly IMvxMessenger messenger;
		readonly IVenueService venueService;
		readonly IUserDialogs userDialogs;
		MvxSubscriptionToken cartMessageSubscription;
		MvxSubscriptionToken navBarSearchMessage;
		MvxSubscriptionToken serverMessageSubscription;
		/// <summary>
		/// Holds every product of every category, whatever the expansion state; schedule checks,
		/// cart quantities and search all read from this list.
		/// </summary>
		List<MenuGroupViewModel> originalMenuList;
		/// <summary>
		/// Has the same groups as originalMenuList and the same product item instances, but a group
		/// holds products only while it is expanded.
		/// </summary>
		List<MenuGroupViewModel> expandedMenuList;
		/// <summary>
		/// Either points at expandedMenuList or at freshly built search result groups;
		/// UpdateLiveMenuList filters it into MenuList.
		/// </summary>
		List<MenuGroupViewModel> displayMenuList;
		readonly MvxInteraction<ListViewScrollInteraction> scrollInteraction = new MvxInteraction<ListViewScrollInteraction>();
		Guid? Event;
		EventResponse EventResponse;
		/// <summary>
		/// Set at construction and by MenuOutOfDate server messages; GetMenu does nothing unless it
		/// is set, and clears it before fetching.
		/// </summary>
		bool menuDirty;

		public INC<MvxObservableCollection<MenuGroupViewModel>> MenuList;
		public INC<CartModel> Cart;
		public INC<VenueResponse> Venue;
		public INC<decimal> TotalPrice;
		public INC<Terminal> Terminal;
		public INC<bool> IsSearching;
		public INC<bool> TerminalClosed;
		public INC<TerminalSlots> PreorderSlot;
		public INC<bool> IsCartEmpty;
		public INC<string> TitleImage;
		public INC<string> TerminalName;
		public INC<bool> LoadingMenu;
		public IMvxCommand<MenuGroupViewModel> OnGroupPressCommand { get; private set; }
		public MenuViewModel Menu { get; private set; }
		public IMvxInteraction<ListViewScrollInteraction> ScrollInteraction => scrollInteraction;

		int menuRowSpan;
		public int MenuRowSpan {
			get => menuRowSpan;
			set {
				menuRowSpan = value;
				RaisePropertyChanged(() => MenuRowSpan);
			}
		}
		/// <summary>
		/// True while RefreshSchedules awaits the services; a second refresh returns early, and
		/// ViewAppearing will not start a menu reload.
		/// </summary>
		bool updatingSchedules = false;

		public TerminalViewModel(IMvxLogProvider logProvider, ICartService cartService, IVenueService venueService, IMvxNavigationService navigationService, IUserDialogs userDialogs, IPopupNavigation popupNavigation, IMvxMessenger messenger) : base(logProvider, navigationService) {
			log = logProvider.GetLogFor<TerminalViewModel>();
			this.cartService = cartService;
			this.popupNavigation = popupNavigation;
			this.messenger = messenger;
			this.venueService = venueService;
			this.userDialogs = userDialogs;

			MenuList = new NC<MvxObservableCollection<MenuGroupViewModel>>(new MvxObservableCollection<MenuGroupViewModel>());
			Venue = new NC<VenueResponse>();
			Cart = new NC<CartModel>();
			TotalPrice = new NC<decimal>();
			Terminal = new NC<Terminal>();
			IsSearching = new NC<bool>();
			TerminalClosed = new NC<bool>();
			PreorderSlot = new NC<TerminalSlots>();
			// Starts true so the row span of 2 set below matches an empty cart before any cart is
			// read.
			IsCartEmpty = new NC<bool>(true);
			TitleImage = new NC<string>();
			TerminalName = new NC<string>();
			LoadingMenu = new NC<bool>();
			// Keeps MenuRowSpan at 2 for an empty cart and 1 otherwise.
			IsCartEmpty.Changed += IsCartEmptyChanged;
			OnGroupPressCommand = new MvxCommand<MenuGroupViewModel>(OnGroupPress);
			originalMenuList = new List<MenuGroupViewModel>();
			expandedMenuList = new List<MenuGroupViewModel>();
			// Aliases the expanded list, so any change made to expanded groups shows up in the
			// displayed list.
			displayMenuList = expandedMenuList;
			MenuRowSpan = 2;
			NavBarBackgroundColor = (Color) Application.Current.Resources["TransparentMainBlue"];
			NavBarDrawBehind = true;
			NavBarSearchButtonVisible = true;
			NavBarBackButtonFadeWithNavBar = true;
			menuDirty = true;
			// Subscribed here for the view model's lifetime, unlike the cart and search
			// subscriptions, which exist only while the view is shown.
			serverMessageSubscription = messenger.Subscribe<ServerMessage>(OnServerMessage);
			UpdateTimerInterval = 60000;
		}

		/// <summary>
		/// Only the first supplied terminal is used. TerminalName becomes null when it matches the
		/// venue name, ignoring case and surrounding whitespace (" Bar " against "bar"), so the
		/// name is not shown twice.
		/// </summary>
		public override void Prepare(VenueTerminalSelectionModel parameter) {
			Venue.Value = parameter.Venue;
			if (parameter.Terminals != null) {
				Terminal.Value = parameter.Terminals[0];
				TitleImage.Value = Terminal.Value == null || string.IsNullOrEmpty(Terminal.Value.Image) ? Venue.Value.Image : Terminal.Value.Image;
				TerminalName.Value = Terminal.Value == null || string.IsNullOrEmpty(Terminal.Value.Name) || string.Compare(Terminal.Value.Name.Trim(), Venue.Value.Name.Trim(), true) == 0 ? null : Terminal.Value.Name;
			}
			else
				TitleImage.Value = Venue.Value.Image;
			Event = parameter.EventGuid;
			EventResponse = parameter.EventResponse;
			PreorderSlot.Value = parameter.PreOrderSlot;
		}

		public async override System.Threading.Tasks.Task Initialize() {
			await base.Initialize();
			// With no terminal passed in, the first one from the cart service is used; it can
			// still be null, and GetMenu then returns at once.
			if (Terminal.Value == null) {
				Terminal.Value = await GetFirstTerminal();
				TitleImage.Value = Terminal.Value == null || string.IsNullOrEmpty(Terminal.Value.Image) ? Venue.Value.Image : Terminal.Value.Image;
				TerminalName.Value = Terminal.Value == null || string.IsNullOrEmpty(Terminal.Value.Name) || string.Compare(Terminal.Value.Name.Trim(), Venue.Value.Name.Trim(), true) == 0 ? null : Terminal.Value.Name;
			}
			await GetMenu();
			// The update timer starts only after the first menu load has finished.
			EnableUpdateTimer = true;
		}

		public override void ViewAppearing() {
			cartMessageSubscription = messenger.Subscribe<CartMessage>(OnCartMessage);
			navBarSearchMessage = messenger.Subscribe<NavBarSearchMessage>(OnNavBarSearchMessage);
			// Reload only when the menu changed and nothing else is loading. Otherwise reapply
			// schedules and cart quantities locally, because the cart may have changed on another
			// page, and refresh schedules in the background unless the menu is loading: GetMenu
			// refreshes them itself before it shows the menu.
			if (menuDirty && !updatingSchedules && !LoadingMenu.Value)
				MvxTaskCreate(GetMenu());
			else {
				if (CheckSchedules())
					UpdateLiveMenuList();
				UpdateAllProductListItems();
				if (!LoadingMenu.Value)
					MvxTaskCreate(RefreshSchedules());
			}
			base.ViewAppearing();
		}

		/// <summary>
		/// While the view is hidden, cart and search messages are missed; ViewAppearing recomputes
		/// quantities to make up for this.
		/// </summary>
		public override void ViewDisappearing() {
			messenger.Unsubscribe<CartMessage>(cartMessageSubscription);
			messenger.Unsubscribe<NavBarSearchMessage>(navBarSearchMessage);
			base.ViewDisappearing();
		}

		/// <summary>
		/// A resume refreshes schedules only when this screen is the visible one.
		/// </summary>
		public override void OnLifecycleMessage(LifecycleMessage message) {
			if (ViewModelVisible && message.Reason == LifecycleMessage.ReasonCode.Resume)
				MvxTaskCreate(RefreshSchedules());
		}

		/// <summary>
		/// Only marks the menu as dirty; the reload happens on the next ViewAppearing or at the end
		/// of RefreshSchedules.
		/// </summary>
		void OnServerMessage(ServerMessage message) {
			switch (message.Reason) {
				case ServerMessage.ReasonCode.MenuOutOfDate:
					menuDirty = true;
					break;
			}
		}

		public override void Update() {
			if (ViewModelVisible && CheckSchedules())
				UpdateLiveMenuList();
		}

		public async Task<Terminal> GetFirstTerminal() {
			var results = await cartService.GetTerminals(Venue.Value.Id.ToString());
			if (results != null && results.Count > 0)
				return results[0];
			return null;
		}

		/// <summary>
		/// Ignored during search, because search groups are separate copies. Expanding fills the
		/// group from its original with the visible products, then scrolls to its first product:
		/// centred on Android, aligned to the start elsewhere. Collapsing empties the group.
		/// </summary>
		public void OnGroupPress(MenuGroupViewModel group) {
			if (IsSearching.Value)
				return;
			group.Expanded = !group.Expanded;
			if (group.Expanded) {
				var originalGroup = originalMenuList.FirstOrDefault(item => item.Id == group.Id);
				if (originalGroup != null)
					SynchroniseList(originalGroup, group);
				if (group.Count > 0) {
					if (Device.RuntimePlatform == Device.Android) {
						scrollInteraction.Raise(new ListViewScrollInteraction { Item = group[0], Group = group, Scroll = ListViewScrollInteraction.ScrollType.Center });
					}
					else {
						scrollInteraction.Raise(new ListViewScrollInteraction { Item = group[0], Group = group, Scroll = ListViewScrollInteraction.ScrollType.Start });
					}
				}
			}
			else
				group.Clear();
		}

		/// <summary>
		/// Lists are cleared and published empty before the await so the old menu is not shown
		/// while loading. Because menuDirty is cleared before the fetch, a MenuOutOfDate arriving
		/// mid-load queues another load. LoadingMenu stays true through RefreshSchedules, so that
		/// call's trailing GetMenu does not re-enter. A null menu leaves empty lists.
		/// </summary>
		async Task GetMenu() {
			if (Terminal.Value == null || LoadingMenu.Value || !menuDirty)
				return;
			LoadingMenu.Value = true;
			menuDirty = false;
			originalMenuList.Clear();
			expandedMenuList.Clear();
			UpdateLiveMenuList();
			Menu = await cartService.GetMenu(Terminal.Value.TerminalEntityID.ToString(), Event?.ToString());
			if (Menu != null) {
				log.Trace($"Found menu with {Menu.Categories.Count} categories");
				Cart.Value = cartService.GetCart(Terminal.Value);
				Cart.Value.Menu = Menu;
				CreateMenus();
			}
			await RefreshSchedules();
			UpdateLiveMenuList();
			UpdateAllProductListItems();
			LoadingMenu.Value = false;
		}

		/// <summary>
		/// Each category yields two group objects that share product item instances, so flags and
		/// quantities set on one item appear in both lists. The expanded copy gets products only if
		/// a new group already reports Expanded. This also ends any search.
		/// </summary>
		void CreateMenus() {
			originalMenuList.Clear();
			expandedMenuList.Clear();
			foreach (var menuViewMenu in Menu.Categories) {
				MenuGroupViewModel newMenu = new MenuGroupViewModel {
					Name = menuViewMenu.Name,
					Id = menuViewMenu.Id,
					Image = menuViewMenu.Image
				};
				originalMenuList.Add(newMenu);
				MenuGroupViewModel expandedMenu = new MenuGroupViewModel {
					Name = menuViewMenu.Name,
					Id = menuViewMenu.Id,
					Image = menuViewMenu.Image
				};
				expandedMenuList.Add(expandedMenu);
				foreach (var menuViewProduct in menuViewMenu.Products) {
					ProductListItemViewModel newProductListItemViewModel = new ProductListItemViewModel(menuViewProduct);
					newMenu.Add(newProductListItemViewModel);
					if (expandedMenu.Expanded)
						expandedMenu.Add(newProductListItemViewModel);
				}
			}
			displayMenuList = expandedMenuList;
			IsSearching.Value = false;
		}

		/// <summary>
		/// Times are judged at the preorder slot time when one is set, else now. A group is closed
		/// unless OPEN and hidden when REMOVED. Products inherit the group's flags; visible
		/// products are then checked against their own instances, so a product is closed if either
		/// is not open. The result is true only when a hidden flag changed, because only hiding
		/// changes list membership.
		/// </summary>
		bool CheckSchedules() {
			var modified = false;
			var now = PreorderSlot.Value != null ? PreorderSlot.Value.Time : DateTime.Now;

			var venueAction = ScheduleInstance.GetScheduleAvailability(Terminal.Value?.ScheduleInstances, now);
			TerminalClosed.Value = venueAction != ScheduleAction.OPEN;
			if (Venue.Value.ScheduleInstances != null 
				&& Venue.Value.Schedules != null 
				&& originalMenuList != null
				&& expandedMenuList != null) {
				// Both lists are processed because their group objects are distinct; products are
				// shared, so the second pass finds their flags already set.
				var menuLists = new List<List<MenuGroupViewModel>>();
				menuLists.Add(originalMenuList);
				menuLists.Add(expandedMenuList);
				foreach (var menuList in menuLists) {
					foreach (var menu in menuList) {
						var menuAction = ScheduleInstance.GetScheduleAvailability(Venue.Value.ScheduleInstances.Where(item => item.TargetEntityID == menu.Id).ToList(), now);
						menu.IsClosed = menuAction != ScheduleAction.OPEN;
						if (menu.IsHidden != (menuAction == ScheduleAction.REMOVED)) {
							menu.IsHidden = menuAction == ScheduleAction.REMOVED;
							modified = true;
						}
						foreach (var product in menu) {
							product.IsClosed.Value = menu.IsClosed;
							if (product.IsHidden.Value != menu.IsHidden) {
								product.IsHidden.Value = menu.IsHidden;
								modified = true;
							}
							if (!product.IsHidden.Value) {
								// Example: an OPEN group with a product whose instances yield
								// REMOVED leaves the product hidden and reports a change.
								var productAction = ScheduleInstance.GetScheduleAvailability(Venue.Value.ScheduleInstances.Where(item => item.TargetEntityID == product.Product.Value.Id).ToList(), now);
								product.IsClosed.Value = product.IsClosed.Value || productAction != ScheduleAction.OPEN;
								if (product.IsHidden.Value != (productAction == ScheduleAction.REMOVED)) {
									product.IsHidden.Value = productAction == ScheduleAction.REMOVED;
									modified = true;
								}
							}
						}
					}
				}
			}
			return modified;
		}

		/// <summary>
		/// Venue schedules and terminal schedule instances are refreshed one after the other, then
		/// the flags are reapplied locally. Afterwards, a menu marked dirty during the refresh is
		/// loaded, unless a load is already running.
		/// </summary>
		async Task RefreshSchedules() {
			if (Terminal.Value == null || updatingSchedules)
				return;
			log.Trace($"RefreshSchedules - start onMainThread={MainThread.IsMainThread}");
			updatingSchedules = true;
			await venueService.RefreshVenueSchedules(Venue.Value);
			// Just update then local menu (don't need to get menu as only schedule instances will have changed)
			await cartService.RefreshTerminalScheduleInstances(Terminal.Value);
			if (CheckSchedules()) 
				UpdateLiveMenuList();
			log.Trace("RefreshSchedules - finish");
			updatingSchedules = false;
			if (menuDirty && !LoadingMenu.Value)
				await GetMenu();
		}

		/// <summary>
		/// First brings each expanded group in line with its original. It then drops hidden groups,
		/// and groups whose original has no products or only hidden ones; search groups are matched
		/// to their originals by Id. ReplaceWith updates the bound collection in place.
		/// </summary>
		void UpdateLiveMenuList() {
			log.Trace($"UpdateLiveMenuList onMainThread={MainThread.IsMainThread}");
			List<MenuGroupViewModel> newList;
			foreach (var originalMenu in originalMenuList) {
				var expandedMenu = expandedMenuList.FirstOrDefault(item => item.Id == originalMenu.Id);
				if (expandedMenu != null) {
					var result = SynchroniseList(originalMenu, expandedMenu);
					if (result)
						log.Trace("Synchronised " + originalMenu.Name);
				}
			}
			newList = displayMenuList.Where(item => {
				if (item.IsHidden)
					return false;
				var origItem = originalMenuList.FirstOrDefault(entry => entry.Id == item.Id);
				if (origItem != null && 
					(origItem.Count == 0 
					 || origItem.Where(p => !p.IsHidden.Value).Count() == 0))
					return false;
				return true;
			}).ToList();
			MenuList.Value.ReplaceWith(newList);
		}

		/// <summary>
		/// Merge walk that relies on dest being an in-order subsequence of source. Example: source
		/// A, B (hidden), C with dest A, B: A matches and destIndex becomes 1, B is hidden and
		/// removed, C is past the end and appended, giving A, C. Returns true if anything was
		/// removed, inserted or cleared.
		/// </summary>
		bool SynchroniseList(MenuGroupViewModel source, MenuGroupViewModel dest) {
			bool result = false;
			int destIndex = 0;
			if (source.IsHidden || !dest.Expanded) {
				result = dest.Count > 0;
				if (result)
					dest.Clear();
				return result;
			}
			for (int curSourceIndex = 0; curSourceIndex < source.Count; curSourceIndex++) {
				if (source[curSourceIndex].IsHidden.Value) {
					if (destIndex < dest.Count
						&& dest[destIndex].Product.Value.Id == source[curSourceIndex].Product.Value.Id) {
						dest.RemoveAt(destIndex);
						result = true;
					}
				}
				else {
					if (destIndex >= dest.Count) {
						dest.Add(source[curSourceIndex]);
						result = true;
					}
					else if (dest[destIndex].Product.Value.Id != source[curSourceIndex].Product.Value.Id) {
						dest.Insert(destIndex, source[curSourceIndex]);
						result = true;
					}
					destIndex++;
				}
			}
			return result;
		}

		/// <summary>
		/// Searches only the displayed groups, so it returns null for products in collapsed or
		/// filtered-out groups; their quantities are set next by UpdateAllProductListItems.
		/// </summary>
		ProductListItemViewModel FindProductListItemViewModel(Guid productId) {
			foreach (var menu in MenuList.Value) {
				foreach (var productListItem in menu)
					if (productListItem.Product.Value.Id == productId)
						return productListItem;
			}
			return null;
		}

		/// <summary>
		/// Re-reads the cart on every call. Walking originalMenuList reaches every item instance,
		/// including those shared with expanded and search groups.
		/// </summary>
		void UpdateAllProductListItems() {
			if (Terminal.Value != null) {
				Cart.Value = cartService.GetCart(Terminal.Value);
				Cart.Value.Menu = Menu;
				foreach (var menu in originalMenuList) {
					foreach (var productListItem in menu) {
						UpdateProductListItem(productListItem);
					}
				}
				if (Cart.Value != null) {
					TotalPrice.Value = Cart.Value.ItemsTotal();
					IsCartEmpty.Value = Cart.Value.IsEmpty();
				}
			}
		}

		void UpdateProductListItem(ProductListItemViewModel productListItem) {
			productListItem.Quantity.Value = Cart.Value.ProductQuantity(productListItem.Product.Value.Id);
		}

		/// <summary>
		/// The customise view model is built through the IoC container and shown as a popup. The
		/// product's closed state is passed to it.
		/// </summary>
		public void ProductSelected(ProductListItemViewModel productListItem) {
			var product = productListItem.Product;
			var customiseProductViewModel = Mvx.IoCProvider.IoCConstruct<CustomiseProductViewModel>();
			customiseProductViewModel.Prepare(Venue.Value, Terminal.Value, product.Value, productListItem.IsClosed.Value);
			var page = new CustomiseProductPage() {
				BindingContext = customiseProductViewModel
			};
			popupNavigation.PushAsync(page);
		}

		public void OnCartMessage(CartMessage message) {
			switch (message.Reason) {
				case CartMessage.ReasonCode.QuantityChanged:
					var productListItem = FindProductListItemViewModel(message.ProductId);
					if (productListItem != null)
						UpdateProductListItem(productListItem);
					TotalPrice.Value = Cart.Value.ItemsTotal();
					IsCartEmpty.Value = Cart.Value.IsEmpty();
					break;
				// For a Cleared message, the message's VenueId is compared with the terminal's
				// entity id.
				case CartMessage.ReasonCode.Cleared:
					// Only interested in refreshing the cart if it is the one for this terminal
					// (carts are cleared by terminal id)
					if (message.VenueId == Terminal.Value.TerminalEntityID)
						UpdateAllProductListItems();
					break;
			}
		}

		/// <summary>
		/// Empty text restores the expanded list. Otherwise each visible original group yields a
		/// new group of its matching visible products, ordered by where the text first occurs in
		/// SearchTerms: "cola" in "cola zero" (0) sorts before "diet cola" (5). Groups without
		/// matches are left out. These groups are not in expandedMenuList, so the sync step leaves
		/// them alone.
		/// </summary>
		void OnNavBarSearchMessage(NavBarSearchMessage obj) {
			if (String.IsNullOrEmpty(obj.Text) || originalMenuList == null) {
				displayMenuList = expandedMenuList;
				UpdateLiveMenuList();
				IsSearching.Value = false;
			}
			else {
				List<MenuGroupViewModel> results = new List<MenuGroupViewModel>();
				foreach (var originalMenu in originalMenuList) {
					if (!originalMenu.IsHidden) {
						MenuGroupViewModel newMenu = new MenuGroupViewModel {
							Name = originalMenu.Name,
							Id = originalMenu.Id,
							Image = originalMenu.Image,
							ShowExpanded = false,
							IsClosed = originalMenu.IsClosed,
							IsHidden = originalMenu.IsHidden
						};
						var items = originalMenu.Where(x => x.SearchTerms.IndexOf(obj.Text, 0, x.SearchTerms.Length, StringComparison.CurrentCultureIgnoreCase) != -1)
												.OrderBy(x => x.SearchTerms.IndexOf(obj.Text, 0, x.SearchTerms.Length, StringComparison.CurrentCultureIgnoreCase));
						foreach (var item in items) {
							if (!item.IsHidden.Value) 
								newMenu.Add(item);
						}

						if (newMenu.Count > 0)
							results.Add(newMenu);
					}
				}
				displayMenuList = results;
				UpdateLiveMenuList();
				IsSearching.Value = true;
			}
		}

		void IsCartEmptyChanged(object sender, EventArgs e) {
			MenuRowSpan = IsCartEmpty.Value ? 2 : 1;
		}

		/// <summary>
		/// Does nothing while the terminal is closed. Unavailable products are removed first, and
		/// navigation stops if the cart is then empty. Unlike OnInstantPay, the preorder slot is
		/// passed on.
		/// </summary>
		public async Task OnCheckout() {
			if (!TerminalClosed.Value) {
				// Check for products no longer available
				await CheckAndRemoveIfNotAvailable();
				if (Cart.Value.Products.Count == 0)
					return;
				await NavigationService.Navigate<OrderSummaryViewModel, VenueTerminalSelectionModel>(
					new VenueTerminalSelectionModel {
						Venue = Venue.Value,
						EventGuid = Event,
						Terminals = new List<Terminal> { Terminal.Value },
						EventResponse = EventResponse,
						PreOrderSlot = PreorderSlot.Value
					});
			}
		}

		ProductListItemViewModel FindProduct(Guid productId) {
			foreach (var menu in originalMenuList) {
				var product = menu.FirstOrDefault(item => item.Product.Value.Id == productId);
				if (product != null)
					return product;
			}
			return null;
		}

		/// <summary>
		/// Only cart products found in the loaded menu are checked; those not found stay in the
		/// cart. The user is alerted once before all removals.
		/// </summary>
		async Task CheckAndRemoveIfNotAvailable() {
			var cartProducts = Cart.Value.Products;
			var itemsToRemove = new List<ProductListItemViewModel>();
			foreach (var product in cartProducts) {
				var pvm = FindProduct(product.ProductId);
				if (pvm != null) {
					if (pvm.IsHidden.Value || pvm.IsClosed.Value)
						itemsToRemove.Add(pvm);
				}
			}
			if (itemsToRemove.Count > 0) {
				await userDialogs.AlertAsync("There are products in your cart that are no longer available, these will be removed.", "Products Unavailable", "Ok");
				foreach (var itemToRemove in itemsToRemove)
					Cart.Value.RemoveAnyOfProduct(itemToRemove.Product.Value.Id);
			}
		}

		public async Task OnInstantPay() {
			if (!TerminalClosed.Value) {
				await NavigationService.Navigate<InstantPayViewModel, VenueTerminalSelectionModel>(
					new VenueTerminalSelectionModel {
						Venue = Venue.Value,
						EventGuid = Event,
						Terminals = new List<Terminal> { Terminal.Value },
						EventResponse = EventResponse
					});
			}
		}

		#region social

		public async Task OnPressWeb() {
			await Launcher.OpenAsync(new Uri(Terminal.Value.Website));
		}

		public async Task OnPressTwitter() {
			await Launcher.OpenAsync(new Uri(MakeFullLink(Terminal.Value.Twitter)));
		}


		public async Task OnPressEmail() {
			await Launcher.OpenAsync(new Uri("mailto:" + Terminal.Value.Email));
		}

		public async Task OnPressPhone() {
			// Whitespace is stripped so that a number like "01 23 45" becomes a usable tel: URI.
			await Launcher.OpenAsync(new Uri("tel:" + Regex.Replace(Terminal.Value.Phone, @"\s+", "")));
		}

		public async Task OnPressFacebook() {
			await Launcher.OpenAsync(new Uri(MakeFullLink(Terminal.Value.Facebook)));
		}

		public string MakeFullLink(string link) {
			if (!link.StartsWith("http", StringComparison.Ordinal)) {
				link = "http://" + link;
			}
			return link;
		}
		#endregion
	}
}
