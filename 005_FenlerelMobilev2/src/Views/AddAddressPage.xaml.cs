/*
 * Builds the page from its XAML markup and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class AddAddressPage
    {
        public AddAddressPage()
        {
            InitializeComponent();
            // Has effect only inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
