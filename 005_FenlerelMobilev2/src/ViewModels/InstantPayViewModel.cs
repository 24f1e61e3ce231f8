/*
 * Collects a typed payment amount for the first terminal of a venue selection and keeps a decimal
 * total in step with it. On submit it loads that total into the terminal's cart as an instant
 * payment, then opens the order summary. Prepare must run before OnSubmit, which uses the cart
 * that Prepare looks up.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using System.Threading.Tasks;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class InstantPayViewModel : ExtMvxNavigationViewModel<VenueTerminalSelectionModel>
    {
        private readonly IUserService userService;
        private readonly IUserDialogs dialogs;
        private readonly ICartService cartService;
        private CartModel cart;

        private VenueTerminalSelectionModel venueTerminal;

        public INC<Terminal> Terminal;
        public INC<bool> IsValid;
        public INC<string> Amount;
        public INC<decimal> Total;

        public InstantPayViewModel(IMvxLogProvider logProvider, IUserService userService, IMvxNavigationService navigationService, IUserDialogs dialogs, ICartService cartService) : base(
            logProvider, navigationService)
        {
            this.userService = userService;
            this.dialogs = dialogs;
            this.cartService = cartService;
            Terminal = new NC<Terminal>();
            IsValid = new NC<bool>();
            Amount = new NC<string>();
            Total = new NC<decimal>();

            // Total is recomputed on every change of Amount, so bindings to Total follow the text
            // as the user types.
            Amount.Changed += AmountChanged;
            Title = "Instant Pay";
        }

        void AmountChanged(object sender, EventArgs e)
        {
            // Convert.ToDecimal parses with the current culture: "12.50" gives 12.50 and a null
            // text gives 0. Text that can't be parsed, such as "12a", throws, and the catch sets
            // the total to 0.
            try
            {
                Total.Value = Convert.ToDecimal(Amount.Value);
            }
            catch
            {
                Total.Value = 0;
            }
        }

        public override void Prepare(VenueTerminalSelectionModel parameter)
        {
            venueTerminal = parameter;
            // Only the first terminal of the selection is used, and the cart is looked up for that
            // terminal.
            Terminal.Value = parameter.Terminals[0];
            cart = cartService.GetCart(Terminal.Value);
        }

        public async Task OnSubmit()
        {
            cart.SetupInstantPay(Total.Value);
            await NavigationService.Navigate<OrderSummaryViewModel, VenueTerminalSelectionModel>(venueTerminal);
            // The summary is opened with the same venue selection before this page is closed.
            await NavigationService.Close(this);
        }
    }
}
