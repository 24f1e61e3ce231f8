/*
 * Drives the order review screen: it loads the cart for a chosen terminal, builds an order view
 * from it, and lets the user pick a delivery service and its details, a payment card, a tip and a
 * terminal-defined custom option before paying. Prepare runs first and copies the navigation
 * parameter into state; Initialize then loads the staff discount and table names and decides the
 * starting delivery service. Each change handler writes into the cart and calls UpdateOrderValid,
 * which keeps OrderValid current; GetInvalidReason explains a failing order in words. OnPay chains
 * its gates: login, validity, alcohol and allergen confirmations, venue consent, then biometrics
 * or a security code popup, then SubmitOrder. Consent and security-code results arrive through
 * messenger subscriptions and are stored in fields that OnPay reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.MethodBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Helpers;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    /// <summary>
    /// The navigation parameter carries the venue, a terminal list, the event and an optional
    /// pre-order slot; only the first terminal in that list is used.
    /// </summary>
    public class OrderSummaryViewModel : ExtMvxNavigationViewModel<VenueTerminalSelectionModel>
    {
        #region Attributes

        private readonly ICartService cartService;
        private readonly IUserDialogs dialogs;
        private readonly IUserService userService;
        private readonly IMvxMessenger messenger;
        private readonly IBiometricService biometricService;
        private readonly IVenueService venueService;
        private readonly IAuthenticationService authenticationService;
        /// <summary>
        /// Last order view built by GenerateOrder; the same object is also published through Order.
        /// </summary>
        private OrderViewModel order;

        /// <summary>
        /// Taken in ViewAppearing and released in ViewDisappearing, so security code results are
        /// only recorded while this screen is showing.
        /// </summary>
        private MvxSubscriptionToken securityCodeMessageSubscription;
        /// <summary>
        /// Subscribed once in the constructor, unlike the security code subscription, so a consent
        /// result can arrive while the terms screen covers this one.
        /// </summary>
        private MvxSubscriptionToken consentMessageSubscription;
        /// <summary>
        /// Written by OnSecurityCodeMessage. OnPay resets the flag before it shows the popup and
        /// reads both fields after the popup closes.
        /// </summary>
        private bool securityCodeAccepted = false;
        private int enteredSecurityCode = 0;

        /// <summary>
        /// Filled in Initialize only for terminals with table service. Null makes OnClickService
        /// prompt for a typed table number, and an empty list offers no table option at all.
        /// </summary>
        private List<string> tableNames;

        /// <summary>
        /// Non-null only while OnPay waits on the terms screen. OnConsentMessage completes it, and
        /// ViewDisappearing uses it to tell the terms screen apart from leaving.
        /// </summary>
        private TaskCompletionSource<ConsentMessage> consentTask;

        private Guid? eventGuid = null;

        private EventResponse eventResponse = null;
        /// <summary>
        /// Set through the out parameter of GenerateOrderViewModel in GenerateOrder; when true,
        /// OnPay asks the user to confirm before paying.
        /// </summary>
        private bool orderContainsAlcohol = false;
        /// <summary>
        /// Becomes true only in SetDeliveryService. While it is false, the service label reads
        /// "Please choose" and only instant pay carts count as valid.
        /// </summary>
        private bool hasChosenDeliveryService = false;

        /// <summary>
        /// -1 means nothing is chosen yet. SubmitOrder passes the value through unchanged, and
        /// UpdateOrderValid blocks the order while it is -1 and the terminal defines custom
        /// options.
        /// </summary>
        private int customOptionSelection = -1;

        #endregion

        public INC<OrderViewModel> Order;
        public INC<CartModel> Cart;
        public INC<Terminal> Terminal;
        public INC<VenueResponse> Venue;
        public INC<List<PaymentCardsViewModel>> PaymentCards;
        public INC<PaymentCardsViewModel> SelectedCard;
        public INC<string> DeliveryService;
        public INC<bool> OrderValid;

        public INC<TerminalPreOrderSlotsViewModel> PreOrderSlots;
        public INC<string> PreOrderDateText;
        public INC<List<DateTime>> Dates;
        public INC<DateTime?> SelectedDate;
        public INC<List<TerminalSlots>> Slots;
        public INC<string> PreOrderSlotText;
        public INC<TerminalSlots> SelectedSlot;

        public INC<bool> IsBusy;

        /// <summary>
        /// Created where it is declared rather than in the constructor, so it already exists when
        /// the constructor attaches StaffDiscountChanged.
        /// </summary>
        public INC<int> StaffDiscount = new NC<int>(0);

        public INC<string> TipText;
        public INC<int> TipAmount;

        public INC<string> Notes;

        public INC<Address> DeliveryAddress;

        public INC<bool> AllowServiceChange;

        public INC<string> CustomOptionTitle;
        public INC<List<string>> CustomOptions;
        public INC<string> CustomOptionText;

        public INC<string> PromotionCode;

        public INC<string> NotesTitle;

        /// <summary>
        /// Creates every public field before attaching handlers to it. TipAmountChanged and
        /// StaffDiscountChanged write into Cart.Value directly, so they rely on Prepare having set
        /// a cart before either value changes.
        /// </summary>
        public OrderSummaryViewModel(IMvxLogProvider logProvider, ICartService cartService, IMvxNavigationService navigationService, IMvxMessenger messenger, IUserDialogs dialogs, IUserService userService, IBiometricService biometricService, IVenueService venueService, IAuthenticationService authenticationService) : base(logProvider, navigationService)
        {
            this.cartService = cartService;
            this.dialogs = dialogs;
            this.userService = userService;
            this.messenger = messenger;
            this.biometricService = biometricService;
            this.venueService = venueService;
            this.authenticationService = authenticationService;

            OrderValid = new NC<bool>();
            DeliveryService = new NC<string>();
            Order = new NC<OrderViewModel>();
            DeliveryAddress = new NC<Address>();
            AllowServiceChange = new NC<bool>(true);
            CustomOptionTitle = new NC<string>();
            CustomOptions = new NC<List<string>>(new List<string>());
            CustomOptionText = new NC<string>();

            Cart = new NC<CartModel>();
            Cart.Changed += CartChanged;
            Terminal = new NC<Terminal>();

            PaymentCards = new NC<List<PaymentCardsViewModel>>();
            Venue = new NC<VenueResponse>();
            SelectedCard = new NC<PaymentCardsViewModel>();
            SelectedCard.Changed += SelectedCardChanged;

            OnDeleteProductCommand = new MvxCommand<OrderViewOrderItem>(OnDeleteProduct);

            PreOrderSlots = new NC<TerminalPreOrderSlotsViewModel>();
            PreOrderDateText = new NC<string>();
            Dates = new NC<List<DateTime>>(new List<DateTime>());
            SelectedDate = new NC<DateTime?>();
            Slots = new NC<List<TerminalSlots>>(new List<TerminalSlots>());
            PreOrderSlotText = new NC<string>();
            SelectedSlot = new NC<TerminalSlots>();
            SelectedSlot.Changed += SelectedSlotChanged;
            IsBusy = new NC<bool>();

            TipText = new NC<string>();
            TipAmount = new NC<int>();
            TipAmount.Changed += TipAmountChanged;
            StaffDiscount.Changed += StaffDiscountChanged;

            Notes = new NC<string>();
            Notes.Changed += NotesChanged;
            PromotionCode = new NC<string>();
            NotesTitle = new NC<string>();

            // Kept for the whole life of the view model so that OnPay's consent wait can be
            // completed.
            consentMessageSubscription = messenger.Subscribe<ConsentMessage>(OnConsentMessage);

            Title = "Review Order";
        }

        /// <summary>
        /// Completes the wait in OnPay with the terms screen's result. A message that arrives when
        /// no payment is waiting is ignored.
        /// </summary>
        private void OnConsentMessage(ConsentMessage obj)
        {
            if (consentTask != null)
            {
                consentTask.SetResult(obj);
            }
        }

        /// <summary>
        /// Copies the notes into the cart comments and revalidates, because an event can make notes
        /// mandatory for pre-ordered orders.
        /// </summary>
        private void NotesChanged(object sender, EventArgs e)
        {
            if (Cart.Value != null)
            {
                Cart.Value.Comments = Notes.Value;
            }
            UpdateOrderValid();
        }

        /// <summary>
        /// For example, choosing 10 stores a tip of 10 in the cart, shows "Tip: 10%" and rebuilds
        /// the order so its totals include the tip.
        /// </summary>
        private void TipAmountChanged(object sender, EventArgs e)
        {
            Cart.Value.Tip = TipAmount.Value;
            TipText.Value = "Tip: " + TipAmount.Value.ToString() + "%";

            GenerateOrder();
        }

        /// <summary>
        /// Stores the profile's discount percentage in the cart and rebuilds the order so its
        /// prices reflect it.
        /// </summary>
        private void StaffDiscountChanged(object sender, EventArgs e)
        {
            Cart.Value.StaffDiscount = StaffDiscount.Value;

            GenerateOrder();
        }

        /// <summary>
        /// Error sink for the background tasks started in ViewAppearing; their failures are logged
        /// and not shown to the user.
        /// </summary>
        private void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
        }

        /// <summary>
        /// For example, a slot at 18:30 shows "Collection time: 18:30", and clearing the slot
        /// restores the prompt. Revalidation follows because pre-ordered orders need a slot.
        /// </summary>
        private void SelectedSlotChanged(object sender, EventArgs e)
        {
            if (SelectedSlot.Value != null)
            {
                PreOrderSlotText.Value = "Collection time: " + SelectedSlot.Value.Time.ToString("HH:mm");
            }
            else
            {
                PreOrderSlotText.Value = "Choose collection time";
            }
            UpdateOrderValid();
        }

        private void SelectedCardChanged(object sender, EventArgs e)
        {
            UpdateOrderValid();
        }

        /// <summary>
        /// Runs on every assignment of Cart, including the self-assignments made after the table,
        /// seat or room changes, so the label and validity follow those edits.
        /// </summary>
        private void CartChanged(object sender, EventArgs e)
        {
            UpdateDeliveryServiceText();
            UpdateOrderValid();
        }

        /// <summary>
        /// Terminal has to be set before GetCart, which takes it as input. Setting TipAmount and
        /// Notes fires their handlers, which write the values back into the cart and rebuild the
        /// order.
        /// </summary>
        public override void Prepare(VenueTerminalSelectionModel parameter)
        {
            Terminal.Value = parameter.Terminals[0];
            Cart.Value = cartService.GetCart(Terminal.Value);
            Venue.Value = parameter.Venue;
            if (parameter.EventGuid != null)
            {
                eventGuid = parameter.EventGuid.Value;
            }
            eventResponse = parameter.EventResponse;
            if (Cart.Value != null)
            {
                TipAmount.Value = Cart.Value.Tip;
                Notes.Value = Cart.Value.Comments;
            }
            NotesTitle.Value = "Notes";

            // A slot passed in from the previous screen sets both the slot and the date. A
            // non-null date later makes Initialize lock the service to Preordered.
            if (parameter.PreOrderSlot != null)
            {
                SelectedSlot.Value = parameter.PreOrderSlot;
                SelectedDate.Value = parameter.PreOrderSlot.Time;

                if (eventResponse != null)
                {
                    // The event's notes label replaces "Notes" only on this pre-order path.
                    if (!string.IsNullOrEmpty(eventResponse.NotesDescriptor))
                    {
                        NotesTitle.Value = eventResponse.NotesDescriptor;
                    }
                }
            }

            if (Terminal.Value != null && !string.IsNullOrEmpty(Terminal.Value.CustomOptions))
            {
                // If decoding succeeds, CustomOptionTitle becomes non-null, and UpdateOrderValid
                // then insists that an option be chosen.
                if (Fenlerel.Common.DomainClasses.Terminal.DecodeCustomOptions(Terminal.Value.CustomOptions, out string title, out List<string> options, out int defaultOption))
                {
                    CustomOptionTitle.Value = title;
                    CustomOptions.Value = options;

                    // The decoded default may be -1, which leaves "Please choose" showing and
                    // keeps the order invalid until the user chooses.
                    SelectCustomOption(defaultOption);
                }
            }
        }

        /// <summary>
        /// Stores the index and shows the matching text. For options ["Cutlery", "No cutlery"],
        /// option 1 shows "No cutlery". An index at or past the end of the list is stored but
        /// leaves the text unchanged.
        /// </summary>
        private void SelectCustomOption(int option)
        {
            customOptionSelection = option;

            if (option == -1)
            {
                CustomOptionText.Value = "Please choose";
            }
            else if (option < CustomOptions.Value.Count)
            {
                CustomOptionText.Value = CustomOptions.Value[option];
            }

            UpdateOrderValid();
        }

        /// <summary>
        /// Runs after Prepare. The staff discount is loaded first because its change handler
        /// rebuilds the order, and GenerateOrder then runs once more before the delivery service is
        /// worked out.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            await UpdateStaffDiscount();

            GenerateOrder();

            if (Terminal.Value != null && Terminal.Value.TableService)
            {
                tableNames = await cartService.GetTablesForTerminalAndEvent(Terminal.Value.TerminalEntityID, eventGuid);
            }

            // Ticket service always means GetEnRoute, and the user may not change it.
            if (Terminal.Value != null && Terminal.Value.TicketService)
            {
                SetDeliveryService(OrderDelivery.GetEnRoute);
                AllowServiceChange.Value = false;
            }
            else
            {
                // A date that came from Prepare locks the service to Preordered. If the stored
                // cart uses a delivery type other than Seat or Preordered, no service is set, so
                // hasChosenDeliveryService stays false and the user has to pick one.
                var timeSlot = SelectedDate.Value;
                if (timeSlot != null)
                {
                    SetDeliveryService(OrderDelivery.Preordered);
                    AllowServiceChange.Value = false;
                }
                else if (Cart.Value.DeliveryType == OrderDelivery.Seat)
                {
                    // A cart left on seat delivery keeps that service only if the event's seat map
                    // loads and has a name; otherwise it falls back to the cart's default service.
                    DeliverySeat deliverySeat = null;
                    if (Terminal.Value != null && Terminal.Value.SeatDelivery && eventResponse != null && eventResponse.DeliverySeatEntityID != null)
                    {
                        deliverySeat = await cartService.GetDeliverySeat(Terminal.Value.TerminalEntityID, eventResponse.DeliverySeatEntityID.Value, eventResponse?.EventEntityID);
                    }

                    if (deliverySeat == null || deliverySeat.Name == null)
                    {
                        SetDeliveryService(Cart.Value.ChooseDefaultDeliveryService());
                        // SetDeliveryService has just set the flag to true. Clearing it again
                        // keeps the default service in the cart but shows "Please choose" and
                        // keeps the order invalid until the user picks a service; the two calls
                        // below redo the label and validity with the flag cleared.
                        hasChosenDeliveryService = false;
                        UpdateOrderValid();
                        UpdateDeliveryServiceText();
                    }
                }
                else if (Cart.Value.DeliveryType == OrderDelivery.Preordered)
                {
                    // A cart stored as Preordered with no slot on this visit falls back to the
                    // default service in the same way.
                    SetDeliveryService(Cart.Value.ChooseDefaultDeliveryService());
                    hasChosenDeliveryService = false;
                    UpdateOrderValid();
                    UpdateDeliveryServiceText();
                }
            }
        }

        /// <summary>
        /// Refreshes the discount and the cards each time the screen appears, without waiting for
        /// either, and starts listening for security code results.
        /// </summary>
        public override void ViewAppearing()
        {
            MvxNotifyTask.Create(() => UpdateStaffDiscount(), OnMvxNotifyTaskException);
            MvxNotifyTask.Create(() => GetPaymentCards(), OnMvxNotifyTaskException);
            securityCodeMessageSubscription = messenger.Subscribe<SecurityCodeMessage>(OnSecurityCodeMessage);

            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            messenger.Unsubscribe<SecurityCodeMessage>(securityCodeMessageSubscription);

            // Leaving the screen abandons an instant pay cart; the venue's terms page shown by OnPay
            // (consentTask set) does not leave it.
            if (Cart.Value.IsInstantPay && consentTask == null)
            {
                Cart.Value.CancelInstantPay();
            }

            base.ViewDisappearing();
        }

        /// <summary>
        /// Without a chosen service, only instant pay carts are valid, and they skip the card and
        /// custom-option checks. With a service chosen, a card is needed unless the total is 0.
        /// Table needs a table number, Seat a seat number, Other a room, and Preordered a slot plus
        /// notes when the event makes notes mandatory; any other service passes. For example, Table
        /// with a card and table "12" is valid.
        /// </summary>
        private void UpdateOrderValid()
        {
            bool valid = false;
            if (hasChosenDeliveryService)
            {
                if (Cart.Value != null)
                {
                    if (SelectedCard.Value != null || Cart.Value.TotalPrice() == 0.0M)
                    {
                        switch (Cart.Value.DeliveryType)
                        {
                            case OrderDelivery.Table:
                                valid = !string.IsNullOrEmpty(Cart.Value.TableNumber);
                                break;
                            case OrderDelivery.Seat:
                                valid = Cart.Value.SeatNumber != null;
                                break;
                            case OrderDelivery.Preordered:
                                valid = (SelectedSlot.Value != null) && (eventResponse == null || !eventResponse.NotesMandatory || !string.IsNullOrEmpty(Notes.Value));
                                break;
                            case OrderDelivery.Other:
                                valid = !string.IsNullOrEmpty(Cart.Value.Room);
                                break;
                            default:
                                valid = true;
                                break;
                        }
                    }
                }

                // Applied after the delivery switch, so an unchosen custom option overrides an
                // otherwise valid order.
                if (CustomOptionTitle.Value != null && customOptionSelection == -1)
                {
                    valid = false;
                }
            }
            else if (Cart.Value.IsInstantPay)
            {
                valid = true;
            }

            OrderValid.Value = valid;
        }

        /// <summary>
        /// Returns the first rule that fails. It checks delivery details before the card, which is
        /// the reverse of UpdateOrderValid, so a missing table number is reported ahead of a
        /// missing card.
        /// </summary>
        private string GetInvalidReason()
        {
            if (!hasChosenDeliveryService)
            {
                return "Please choose a delivery service for this order.";
            }

            switch (Cart.Value.DeliveryType)
            {
                case OrderDelivery.Table:
                    if (string.IsNullOrEmpty(Cart.Value.TableNumber))
                    {
                        return "Please enter your table number.";
                    }
                    break;
                case OrderDelivery.Seat:
                    if (Cart.Value.SeatNumber == null)
                    {
                        return "Please enter your seat number.";
                    }
                    break;
                case OrderDelivery.Other:
                    if (string.IsNullOrEmpty(Cart.Value.Room))
                    {
                        return "Please enter your room name/number.";
                    }
                    break;
                case OrderDelivery.Preordered:
                    if (SelectedSlot.Value == null)
                    {
                        return "Please choose your delivery date and time.";
                    }
                    if (eventResponse != null && eventResponse.NotesMandatory && string.IsNullOrEmpty(Notes.Value))
                    {
                        return "The field '" + NotesTitle.Value + "' is required.";
                    }
                    break;
            }

            if (SelectedCard.Value == null && Cart.Value.TotalPrice() != 0.0M)
            {
                return "Please choose a payment method, if you have no payment methods please use the account tab and add one.";
            }

            if (CustomOptionTitle.Value != null && customOptionSelection == -1)
            {
                // For example, the title "Cutlery" gives "Please choose cutlery".
                return "Please choose " + CustomOptionTitle.Value.ToLower();
            }

            // Should not reach here
            return "Sorry, we cannot place an order at this time.";
        }

        /// <summary>
        /// Builds the label as the service description, a colon, and either the chosen detail or a
        /// "Choose ..." prompt. For example, Table with number "12" gives the description followed
        /// by ": Table 12".
        /// </summary>
        private void UpdateDeliveryServiceText()
        {
            if (Cart.Value != null)
            {
                if (!hasChosenDeliveryService)
                {
                    DeliveryService.Value = "Please choose";
                }
                else
                {
                    switch (Cart.Value.DeliveryType)
                    {
                        case OrderDelivery.Table:
                            DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue() + ": " + (string.IsNullOrEmpty(Cart.Value.TableNumber) ? "Choose table" : "Table " + Cart.Value.TableNumber);
                            break;
                        case OrderDelivery.Seat:
                            DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue() + ": " + (Cart.Value.SeatNumber == null ? "Choose seat" : "Seat " + Cart.Value.SeatNumber);
                            break;
                        case OrderDelivery.Preordered:
                            {
                                // The format gives hours and minutes, the short weekday, the short
                                // month, the day, then an apostrophe and a two-digit year; the
                                // apostrophe is double-quoted so that it is printed rather than
                                // read as a quote mark.
                                DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue() + ": " + (SelectedSlot.Value == null ? "Choose time" : SelectedSlot.Value.Time.ToString("HH:mm ddd, MMM d \"'\"yy"));
                                break;
                            }
                        case OrderDelivery.Delivery:
                            DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue() + ": " + (DeliveryAddress.Value == null ? "Choose address" : DeliveryAddress.Value.GetSummaryAddress());
                            break;
                        case OrderDelivery.Other:
                            DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue() + ": " + (string.IsNullOrEmpty(Cart.Value.Room) ? "Choose room" : "Room " + Cart.Value.Room);
                            break;
                        default:
                            DeliveryService.Value = Cart.Value.DeliveryType.GetDescriptionFromValue();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the order view from the cart and refreshes the alcohol flag. It is called after
        /// tip, discount and product changes. It returns early only when the Cart field itself is
        /// unset.
        /// </summary>
        private void GenerateOrder()
        {
            if (Cart == null)
            {
                return;
            }

            order = Cart.Value.GenerateOrderViewModel(out orderContainsAlcohol);
            Order.Value = order;
        }

        /// <summary>
        /// Returns true only when an order was submitted. IsBusy stops a second tap from starting
        /// another payment while one is in progress. The checks before the busy flag is set each
        /// return false and do not touch the loader.
        /// </summary>
        public async Task<bool> OnPay()
        {
            if (IsBusy.Value)
            {
                return false;
            }

            // Paying needs an account. Confirming the dialog switches to the Account tab instead
            // of paying.
            if (!authenticationService.IsLoggedIn)
            {
                if (await dialogs.ConfirmAsync("You are not signed in, please login or create an account now.", "Sign In", "Ok", "Cancel"))
                {
                    await SetTab("Account", popToRoot: false);
                }
                return false;
            }

            if (!this.OrderValid.Value)
            {
                await dialogs.AlertAsync(GetInvalidReason(), "Order", "Ok");
                return false;
            }

            if (orderContainsAlcohol)
            {
                if (!await dialogs.ConfirmAsync(GlobalSettings.Instance.AlcoholAlertMessage, GlobalSettings.Instance.AlcoholConfirmMessage, "Confirm", "Cancel"))
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(Terminal.Value.AllergensConfirmation))
            {
                if (!await dialogs.ConfirmAsync(Terminal.Value.AllergensConfirmation, "Allergens?", "Confirm", "Cancel"))
                {
                    return false;
                }
            }

            // Set only after every confirmation has passed; the finally block below clears it on
            // every path.
            IsBusy.Value = true;
            var result = false;

            var consentOk = true;

            try
            {
                ShowProcessing(true);

                // Check for consent
                var consent = await venueService.GetConsent(Terminal.Value.TerminalEntityID);

                // The terms screen is shown only when the terminal's consent has non-empty terms;
                // otherwise consentOk stays true.
                if (consent != null && !string.IsNullOrEmpty(consent.Terms))
                {
                    ShowProcessing(false);

                    // Created before navigating so that a ConsentMessage from the terms screen is
                    // captured and ViewDisappearing leaves an instant pay cart alone. It is reset
                    // once the result arrives, so that leaving the screen abandons the cart again.
                    consentTask = new TaskCompletionSource<ConsentMessage>();
                    await NavigationService.Navigate<TermsViewModel, VenueConsentModel>(new VenueConsentModel { Consent = consent, Venue = Venue.Value, Terminal = Terminal.Value });
                    var consentResult = await consentTask.Task;
                    consentTask = null;

                    // Any reason other than ConsentRequirementsMet counts as refusal.
                    consentOk = consentResult.Reason == ConsentMessage.ReasonCode.ConsentRequirementsMet;

                    ShowProcessing(true);
                }

                if (consentOk)
                {
                    // When biometric authentication succeeds, the order is submitted with -1 in
                    // place of a security code.
                    if (await CheckBiometrics())
                    {
                        result = await SubmitOrder(-1);
                    }
                    else
                    {
                        // Cleared so that an acceptance from an earlier attempt cannot submit this
                        // one.
                        securityCodeAccepted = false;
                        // The popup's Disappearing event releases this handle. Meanwhile
                        // OnSecurityCodeMessage records the code that was entered, and that
                        // subscription is active because this screen appeared before OnPay ran.
                        using var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
                        var viewModel = MvvmCross.Mvx.IoCProvider.IoCConstruct<SecurityCodeViewModel>();
                        viewModel.Prepare(SecurityCodeViewModel.ModeType.Check, null, null);
                        SecurityCodePage page = new SecurityCodePage();
                        page.Disappearing += (sender, e) =>
                        {
                            waitHandle.Set();
                        };
                        page.BindingContext = viewModel;
                        // The popup's view model is built through IoC, prepared in check mode and
                        // initialised before the page is pushed.
                        await viewModel.Initialize();
                        ShowProcessing(false);
                        await PopupNavigation.Instance.PushAsync(page, true);
                        // Waits on a pool thread so the UI thread keeps running the popup while
                        // the handle is still unset.
                        await Task.Run(() =>
                        {
                            return waitHandle.WaitOne();
                        });

                        ShowProcessing(true);
                        // If the popup closes without a code being entered, the flag stays false,
                        // nothing is submitted and OnPay returns false.
                        if (securityCodeAccepted)
                        {
                            result = await SubmitOrder(enteredSecurityCode);
                        }
                    }
                }
                else
                {
                    // Terms were refused or dismissed, so nothing is charged and an error is
                    // shown.
                    ShowProcessing(false);
                    await dialogs.AlertAsync("Could not place order, venue requires acceptance of terms and conditions.", "Error");
                }
            }
            finally
            {
                // Reached on every path through the consent step, also when a call throws, so the busy
                // flag and the loader are always released here.
                ShowProcessing(false);
                IsBusy.Value = false;
            }

            return result;
        }

        /// <summary>
        /// Only the SecurityCodeEntered reason records a code; any other reason leaves the
        /// acceptance flag as OnPay set it.
        /// </summary>
        private void OnSecurityCodeMessage(SecurityCodeMessage obj)
        {
            if (obj.Reason == SecurityCodeMessage.ReasonCode.SecurityCodeEntered)
            {
                securityCodeAccepted = true;
                enteredSecurityCode = obj.SecurityNumber;
            }
        }

        /// <summary>
        /// The code is -1 after biometrics or the number entered in the popup. The card sent is
        /// userService.SelectedCard, which OnPaymentMethod and GetPaymentCards keep equal to
        /// SelectedCard. On success the cart is cleared, order details open and this screen closes.
        /// </summary>
        private async Task<bool> SubmitOrder(int code)
        {
            ShowProcessing(true);

            DateTime? utcDate = null;
            if (SelectedSlot.Value != null)
            {
                // The slot time is in venue time, and the first schedule instance converts it to
                // UTC. Without one the order cannot be timed, so it fails before any call to the
                // cart service, and OnPay's finally hides the loader.
                if (eventResponse?.ScheduleInstances != null && eventResponse.ScheduleInstances.Count > 0 && eventResponse.ScheduleInstances.First().Schedule != null)
                {
                    utcDate = eventResponse.ScheduleInstances.First().Schedule.VenueToUTCTime(SelectedSlot.Value.Time);
                }
                else
                {
                    await dialogs.AlertAsync("Could not localise order time.", "Order Failed!");
                    return false;
                }
            }

            var (orderId, prompt) = await cartService.SubmitOrder(Cart.Value, code, userService.SelectedCard?.PaymentCardsEntityID, utcDate, eventGuid, DeliveryAddress.Value?.AddressEntityID, customOptionSelection, PromotionCode.Value);

            ShowProcessing(false);

            if (orderId != null)
            {
                // The cart is cleared before navigation, so this terminal's cart is empty once the
                // order exists.
                cartService.ClearCart(Terminal.Value.TerminalEntityID);

                await NavigationService.Navigate<OrderDetailsViewModel, OrderDetailsViewModel.OrderDetailsParams, bool>(new OrderDetailsViewModel.OrderDetailsParams { Order = orderId.GetValueOrDefault() });
                await NavigationService.Close(this);
            }
            else
            {
                // Shows the text of the first prompt from the server, or "Unknown error." if there
                // is none.
                var message = prompt.Count > 0 ? prompt[0].text : "Unknown error.";
                await dialogs.AlertAsync(message, "Order Failed!");
            }
            return orderId != null;
        }

        /// <returns>Success or not</returns>
        private async Task<bool> CheckBiometrics()
        {
            // Returns true only when the user is logged in, has a profile and a security code, the
            // biometric hardware is available, biometrics are enabled in the profile and
            // authentication succeeds. Every other path returns false, and OnPay then asks for the
            // security code.
            if (authenticationService.IsLoggedIn)
            {
                var profile = await userService.GetProfile();
                if (profile != null)
                {
                    var hasSecurityCode = await userService.HasSecurityCode();
                    if (hasSecurityCode)
                    {
                        // The user has logged in and has a security code
                        // Biometrics is available
                        var availability = await biometricService.IsAvailableAsync();
                        if (availability == FingerprintAvailability.Available)
                        {
                            // The profile has not been set
                            if (profile.isFingerPrintEnabled == null)
                            {
                                // The loader is hidden while the question is on screen and shown
                                // again afterwards; the answer is saved through
                                // UpdateFingerPrintEnabled.
                                ShowProcessing(false);
                                var confirm = await dialogs.ConfirmAsync("Do you want to use biometrics instead of your security code when you make a purchase?", "Biometrics", "Yes", "No");
                                ShowProcessing(true);
                                await userService.UpdateFingerPrintEnabled(confirm);
                            }

                            if (profile.isFingerPrintEnabled != null && profile.isFingerPrintEnabled == true)
                            {
                                ShowProcessing(false);
                                // Check if the user wants to pay with fingerprint by authenticating
                                var result = await biometricService.AuthenticateAsync("Please authenticate to confirm payment.");
                                ShowProcessing(true);
                                if (result != null && result.Authenticated)
                                {
                                    // The user can now pay without security code
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows or hides the shared "Processing Order" loader. OnPay, SubmitOrder and
        /// CheckBiometrics toggle it around each dialog so that dialogs are not hidden under it.
        /// </summary>
        private void ShowProcessing(bool state)
        {
            if (state)
            {
                dialogs.ShowLoading("Processing Order", MaskType.Black);
            }
            else
            {
                dialogs.HideLoading();
            }
        }

        /// <summary>
        /// Lists the cards when there are any. Choosing a card sets both the user service's card
        /// and SelectedCard, and the latter fires SelectedCardChanged, which revalidates. With no
        /// cards, the dialog leads to the Account tab.
        /// </summary>
        public async Task OnPaymentMethod()
        {
            List<ActionSheetOption> paymentOptions = new List<ActionSheetOption>();
            if (PaymentCards.Value != null && PaymentCards.Value.Count > 0)
            {
                foreach (var card in PaymentCards.Value)
                {
                    CardType cardType;
                    try
                    {
                        // Enum.Parse throws for a null type or a name that matches no CardType,
                        // and such cards are shown as Unknown.
                        cardType = (CardType)Enum.Parse(typeof(CardType), card.Type);
                    }
                    catch
                    {
                        cardType = CardType.Unknown;
                    }

                    // Shows at most the last four characters of the card name. For example,
                    // "4111111111111111" gives "*1111", and a two-character name "12" gives "*12".
                    paymentOptions.Add(new ActionSheetOption(
                        cardType.GetDescriptionFromValue() + " *" + card.Name.Substring(Math.Max(0, card.Name.Length - 4), Math.Min(4, card.Name.Length)),
                        () =>
                        {
                            userService.SelectedCard = card;
                            SelectedCard.Value = userService.SelectedCard;
                        }));
                }

                var config = new ActionSheetConfig
                {
                    Title = "Payment Cards",
                    Options = paymentOptions,
                    UseBottomSheet = true
                };

                dialogs.ActionSheet(config);
            }
            else
            {
                // The prompt depends on whether the user is signed in; either way, confirming it
                // opens the Account tab.
                bool sure = false;
                if (authenticationService.IsLoggedIn)
                {
                    sure = await dialogs.ConfirmAsync("There are no payment methods available, please add one now.", "No Cards", "Ok", "Cancel");
                }
                else
                {
                    sure = await dialogs.ConfirmAsync("You are not signed in, please login or create an account now.", "Sign In", "Ok", "Cancel");
                }
                if (sure)
                {
                    await SetTab("Account", popToRoot: false);
                }
            }
        }

        /// <summary>
        /// A logged-out user gets an empty list. Restoring the selected card fires
        /// SelectedCardChanged, which revalidates the order.
        /// </summary>
        public async Task GetPaymentCards()
        {
            PaymentCards.Value = authenticationService.IsLoggedIn ? await userService.GetPaymentCards() : new List<PaymentCardsViewModel>();
            SelectedCard.Value = userService.SelectedCard;
        }

        /// <summary>
        /// The profile's percentage, or 0 when logged out or when there is no profile. The
        /// assignment fires StaffDiscountChanged, which rebuilds the order.
        /// </summary>
        public async Task UpdateStaffDiscount()
        {
            var profile = authenticationService.IsLoggedIn ? await userService.GetProfile() : null;
            if (profile != null)
            {
                StaffDiscount.Value = profile.staffDiscountPercentage;
            }
            else
            {
                StaffDiscount.Value = 0;
            }
        }

        /// <summary>
        /// "ASAP" clears the date; every other entry sets its own date, because each loop iteration
        /// gets its own dateTime variable for the closure to capture.
        /// </summary>
        public void OnClickDateSlot()
        {
            List<ActionSheetOption> options = new List<ActionSheetOption>();

            options.Add(new ActionSheetOption("ASAP", () =>
            {
                this.SelectedDate.Value = null;
            }, null));
            foreach (var dateTime in Dates.Value)
            {
                options.Add(new ActionSheetOption(dateTime.ToString("ddd, MMM d \"'\"yy"), () =>
                {
                    this.SelectedDate.Value = dateTime;
                }, null));
            }

            var config = new ActionSheetConfig
            {
                Title = "Collection Date",
                Options = options,
                UseBottomSheet = true
            };

            dialogs.ActionSheet(config);
        }

        /// <summary>
        /// One entry per slot, shown as HH:mm; picking one fires SelectedSlotChanged.
        /// </summary>
        public void OnClickSlot()
        {
            List<ActionSheetOption> options = new List<ActionSheetOption>();

            foreach (var slot in Slots.Value)
            {
                options.Add(new ActionSheetOption(slot.Time.ToString("HH:mm"), () =>
                {
                    this.SelectedSlot.Value = slot;
                }, null));
            }

            var config = new ActionSheetConfig
            {
                Title = "Collection Time",
                Options = options,
                UseBottomSheet = true
            };

            dialogs.ActionSheet(config);
        }

        /// <summary>
        /// The self-assignment runs CartChanged before the flag is set, so the label and validity
        /// it computes can still reflect an unchosen service. The explicit calls after the flag is
        /// set bring both up to date.
        /// </summary>
        private void SetDeliveryService(OrderDelivery service)
        {
            Cart.Value.DeliveryType = service;
            Cart.Value = Cart.Value; // Hack to trigger changed handler
            hasChosenDeliveryService = true;

            UpdateOrderValid();
            UpdateDeliveryServiceText();
        }

        /// <summary>
        /// Does nothing when the service is locked by a pre-order slot or by ticket service, the
        /// same cases in which Initialize sets AllowServiceChange to false. Otherwise it offers one
        /// entry for each service the terminal supports.
        /// </summary>
        public async Task OnClickService()
        {
            List<ActionSheetOption> options = new List<ActionSheetOption>();

            if (SelectedSlot.Value != null || (Terminal.Value != null && Terminal.Value.TicketService))
            {
                return;
            }

            if (Terminal.Value.TicketService)
            {
                options.Add(new ActionSheetOption(OrderDelivery.GetEnRoute.GetDescriptionFromValue(), () =>
                {
                    SetDeliveryService(OrderDelivery.GetEnRoute);
                }, null));
            }
            if (Terminal.Value.TakeAwayEnabled)
            {
                options.Add(new ActionSheetOption(OrderDelivery.Counter.GetDescriptionFromValue(), () =>
                {
                    SetDeliveryService(OrderDelivery.Counter);
                }, null));
            }
            if (Terminal.Value.CollectAtBar)
            {
                options.Add(new ActionSheetOption(OrderDelivery.Bar.GetDescriptionFromValue(), () =>
                {
                    SetDeliveryService(OrderDelivery.Bar);
                }, null));
            }
            if (Terminal.Value.TableService)
            {
                // With no table list, the user types a number of up to 4 characters. The service
                // switches to Table before the prompt, so cancelling leaves Table with no number,
                // and GetInvalidReason then asks for one.
                if (tableNames == null)
                {
                    options.Add(new ActionSheetOption(OrderDelivery.Table.GetDescriptionFromValue(), () =>
                    {
                        SetDeliveryService(OrderDelivery.Table);
                        dialogs.Prompt(new PromptConfig
                        {
                            InputType = InputType.DecimalNumber,
                            Title = "Table Number",
                            Message = "Please enter your table number.",
                            MaxLength = 4,
                            OnAction = (result) => {
                                Cart.Value.TableNumber = result.Value;
                                Cart.Value = Cart.Value; // Hack to trigger changed handler
                            }
                        });
                    }, null));
                }
                else if (tableNames.Count > 0)
                {
                    options.Add(new ActionSheetOption(OrderDelivery.Table.GetDescriptionFromValue(), async () =>
                    {
                        SetDeliveryService(OrderDelivery.Table);
                        // The sheet returns the tapped button text; both an empty answer and
                        // "Cancel" leave the table number unchanged.
                        var chosenRowName = await dialogs.ActionSheetAsync("Table Number", "Cancel", null, null, tableNames.ToArray());
                        if (!string.IsNullOrEmpty(chosenRowName) && chosenRowName != "Cancel")
                        {
                            Cart.Value.TableNumber = chosenRowName;
                            Cart.Value = Cart.Value; // Hack to trigger changed handler
                        }
                    }, null));
                }
            }
            if (Terminal.Value.RoomService)
            {
                options.Add(new ActionSheetOption(OrderDelivery.Other.GetDescriptionFromValue(), () =>
                {
                    SetDeliveryService(OrderDelivery.Other);
                    dialogs.Prompt(new PromptConfig
                    {
                        InputType = InputType.Default,
                        Title = "Room",
                        Message = "Please enter your room name/number.",
                        MaxLength = 128,
                        OnAction = (result) => {
                            Cart.Value.Room = result.Value;
                            Cart.Value = Cart.Value; // Hack to trigger changed handler
                        }
                    });
                }, null));
            }
            // Seat delivery is offered only when the event names a seat map and that map loads
            // with a name.
            if (Terminal.Value.SeatDelivery && eventResponse != null && eventResponse.DeliverySeatEntityID != null)
            {
                var deliverySeat = await cartService.GetDeliverySeat(Terminal.Value.TerminalEntityID, eventResponse.DeliverySeatEntityID.Value, eventResponse?.EventEntityID);
                if (deliverySeat != null && deliverySeat.Name != null)
                {
                    options.Add(new ActionSheetOption(OrderDelivery.Seat.GetDescriptionFromValue(), async () =>
                    {
                        SetDeliveryService(OrderDelivery.Seat);
                        List<DeliverySeatRow> list = new List<DeliverySeatRow>();
                        foreach (var item in deliverySeat.DeliverySeatRow)
                        {
                            list.Add(item);
                        }
                        // Rows are listed in DisplayOrder, and a name is mapped back to the first
                        // row with that name.
                        list = list.OrderBy(item => item.DisplayOrder).ToList();
                        var names = list.ConvertAll(item => item.Name);
                        var chosenRowName = await dialogs.ActionSheetAsync("Row", "Cancel", null, null, names.ToArray());
                        if (!string.IsNullOrEmpty(chosenRowName) && chosenRowName != "Cancel")
                        {
                            var chosenRow = list.FirstOrDefault(item => item.Name == chosenRowName);
                            if (chosenRow != null)
                            {
                                List<int> seats = new List<int>();
                                // Tokens are single seats or inclusive ranges. For example,
                                // "1-3,5,3" gives 1, 2 and 3, then 5, and the repeated 3 is
                                // skipped, so the list is [1, 2, 3, 5]; it is sorted after each
                                // token.
                                foreach (var seat in chosenRow.SeatNumbers.Split(','))
                                {
                                    if (seat.Contains('-'))
                                    {
                                        var start_end = seat.Split('-');
                                        // A token with more than one dash is skipped entirely.
                                        if (start_end.Length == 2)
                                        {
                                            var start = Convert.ToInt32(start_end[0]);
                                            var end = Convert.ToInt32(start_end[1]);
                                            for (var s = start; s <= end; s++)
                                            {
                                                if (!seats.Contains(s))
                                                {
                                                    seats.Add(s);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var s = Convert.ToInt32(seat);
                                        if (!seats.Contains(s))
                                        {
                                            seats.Add(Convert.ToInt32(seat));
                                        }
                                    }
                                    seats = seats.OrderBy(item => item).ToList(); // Sort in case they are out of order
                                }


                                var chosenSeat = await dialogs.ActionSheetAsync("Seat", "Cancel", null, null, seats.ConvertAll(item => item.ToString()).ToArray());
                                if (!string.IsNullOrEmpty(chosenSeat) && chosenSeat != "Cancel")
                                {
                                    // The row name and the seat are joined with no separator, so
                                    // row "B" and seat "12" store "B12".
                                    Cart.Value.SeatNumber = (chosenRowName + chosenSeat);
                                    Cart.Value = Cart.Value; // Hack to trigger changed handler
                                }
                            }
                        }
                    }, null));
                }
            }
            // Unlike the other entries, this one does not set the service itself;
            // ChooseDeliveryAddress sets it only after an address has been picked.
            if (Terminal.Value.Delivery)
            {
                options.Add(new ActionSheetOption(OrderDelivery.Delivery.GetDescriptionFromValue(), async () =>
                {
                    await ChooseDeliveryAddress();
                }, null));
            }

            var config = new ActionSheetConfig
            {
                Title = "Service",
                Options = options,
                UseBottomSheet = true,
                Cancel = new ActionSheetOption("Cancel")
            };

            dialogs.ActionSheet(config);
        }

        /// <summary>
        /// The chosen text is mapped back to its index with IndexOf, so options with duplicate text
        /// resolve to the first of them.
        /// </summary>
        public async Task OnClickCustomOptions()
        {
            List<ActionSheetOption> options = new List<ActionSheetOption>();

            foreach (var option in CustomOptions.Value)
            {
                options.Add(new ActionSheetOption(option, () =>
                {
                    var o = CustomOptions.Value.IndexOf(option);
                    SelectCustomOption(o);
                }, null));
            }

            var config = new ActionSheetConfig
            {
                Title = CustomOptionTitle.Value,
                Options = options,
                UseBottomSheet = true,
                Cancel = new ActionSheetOption("Cancel")
            };

            dialogs.ActionSheet(config);
        }

        /// <summary>
        /// With no stored addresses, the user can go to the Account tab and the addresses screen.
        /// Otherwise each button reads "nickname (postcode)" and is mapped back with IndexOf; an
        /// answer that matches no button gives -1 and is ignored by the bounds check.
        /// </summary>
        private async Task ChooseDeliveryAddress()
        {
            var addresses = await userService.GetAddresses();
            if (addresses.Count <= 0)
            {
                var result = await dialogs.ConfirmAsync("You have no addresses stored, would you like to add one now?", "Address", "Yes", "Cancel");
                if (result == true)
                {
                    await SetTab("Account", popToRoot: false);
                    await NavigationService.Navigate<AddressesViewModel>();
                }
                return;
            }

            var buttonNames = new List<string>();
            foreach (var address in addresses)
            {
                buttonNames.Add(address.Nickname + " (" + address.PostCode + ")");
            }

            var answer = await dialogs.ActionSheetAsync("Address", "Cancel", null, null, buttonNames.ToArray());

            if (answer == "Cancel")
            {
                return;
            }

            var i = buttonNames.IndexOf(answer);

            if (i >= 0 && i < addresses.Count)
            {
                DeliveryAddress.Value = addresses[i];

                // The address is stored first so that the label built inside SetDeliveryService
                // can show its summary.
                SetDeliveryService(OrderDelivery.Delivery);
            }
        }

        /// <summary>
        /// Five fixed percentages; each choice fires TipAmountChanged, which updates the cart, the
        /// text and the order.
        /// </summary>
        public void OnClickTip()
        {
            List<ActionSheetOption> options = new List<ActionSheetOption>();

            options.Add(new ActionSheetOption("0%", () =>
            {
                TipAmount.Value = 0;
            }, null));
            options.Add(new ActionSheetOption("5%", () =>
            {
                TipAmount.Value = 5;
            }, null));
            options.Add(new ActionSheetOption("10%", () =>
            {
                TipAmount.Value = 10;
            }, null));
            options.Add(new ActionSheetOption("15%", () =>
            {
                TipAmount.Value = 15;
            }, null));
            options.Add(new ActionSheetOption("20%", () =>
            {
                TipAmount.Value = 20;
            }, null));

            var config = new ActionSheetConfig
            {
                Title = "Tip",
                Options = options,
                UseBottomSheet = true
            };

            dialogs.ActionSheet(config);
        }

        /// <summary>
        /// Assigned in the constructor and bound to OnDeleteProduct.
        /// </summary>
        public IMvxCommand<OrderViewOrderItem> OnDeleteProductCommand { get; private set; }

        /// <summary>
        /// An instant pay cart cannot lose single items, so any delete cancels instant pay and
        /// closes the screen. Otherwise the item is removed, the order is rebuilt, and the screen
        /// closes once the cart is empty.
        /// </summary>
        public void OnDeleteProduct(OrderViewOrderItem item)
        {
            if (Cart.Value.IsInstantPay)
            {
                Cart.Value.CancelInstantPay();
                NavigationService.Close(this);
            }
            else
            {
                Cart.Value.RemoveProduct(item);
                GenerateOrder();
                if (Cart.Value.IsEmpty())
                {
                    NavigationService.Close(this);
                }
            }
        }
    }
}
