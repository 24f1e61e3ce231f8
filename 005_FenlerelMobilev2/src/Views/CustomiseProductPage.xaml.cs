/*
 * Defines a popup page that builds its layout from the paired XAML and hides any navigation bar.
 */
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

using Fenlerel.Mobile.v2.Controls;

using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class CustomiseProductPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CustomiseProductPage()
        {
            InitializeComponent();
            // Only has an effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }

    }
}
