/*
 * Popup page whose constructor loads its compiled XAML layout, then hides the navigation bar.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MerchantSendMessagePage : PopupPage
    {
        public MerchantSendMessagePage()
        {
            InitializeComponent();
            // Only takes effect when this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
