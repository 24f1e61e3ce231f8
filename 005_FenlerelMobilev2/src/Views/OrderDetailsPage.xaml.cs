/*
 * MvvmCross page for OrderDetailsViewModel that loads its compiled XAML layout and hides the
 * navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailsPage : MvxContentPage<OrderDetailsViewModel>
    {

        public OrderDetailsPage()
        {
            InitializeComponent();
            // The bar is hidden only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }


    }
}
