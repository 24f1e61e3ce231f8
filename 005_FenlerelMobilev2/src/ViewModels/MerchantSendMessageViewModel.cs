/*
 * Backs a popup that sends a text message about one order. The caller constructs it, hands it the
 * order through Prepare, and binds it to a page. OnSend then sends the current Message text with
 * that order through the merchant service. On success it closes the popups; on failure it shows an
 * alert and leaves the popup open so the merchant can try again.
 */
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Fenlerel.Common.DomainClasses.ViewModels;
using MvvmCross.Plugin.FieldBinding;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MerchantSendMessageViewModel : ExtMvxNavigationViewModel
    {
        private readonly IMerchantService merchantService;
        private readonly IUserDialogs dialogs;

        public INC<string> Message;
        public INC<OrderViewModel> Order;

        public MerchantSendMessageViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, 
            IMerchantService merchantService, IUserDialogs dialogs)
            : base(logProvider, navigationService)
        {
            this.merchantService = merchantService;
            Message = new NC<string>();
            Order = new NC<OrderViewModel>();
            this.dialogs = dialogs;
            // Construction fails if the application resources lack this key or hold a value that
            // is not a Color.
            NavBarBackgroundColor = (Color)Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
        }

        /// <summary>
        /// Must run before OnSend, which sends whichever order was stored here.
        /// </summary>
        public void Prepare(OrderViewModel order)
        {
            Order.Value = order;
        }
        public async Task<bool> OnSend()
        {
            bool sent = await merchantService.SendMessage(Order.Value, Message.Value);
            
            if (!sent)
            {
                dialogs.Alert("Could not send message!");
            }
            else
            {
                // PopAllAsync closes every popup on the stack, not only this one.
                await PopupNavigation.Instance.PopAllAsync(true);
            }
            return sent;
        }
    }
}
