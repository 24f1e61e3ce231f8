/*
 * Code-behind for an MvvmCross Forms page bound to AddressesViewModel, built from its XAML and
 * shown without a navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class AddressesPage : MvxContentPage<ViewModels.AddressesViewModel>
    {
        public AddressesPage()
        {
            InitializeComponent();
            // The attached property only takes effect when this page is hosted inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
