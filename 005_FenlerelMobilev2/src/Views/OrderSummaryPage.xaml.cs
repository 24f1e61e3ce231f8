/*
 * Builds a MvvmCross page for OrderSummaryViewModel from its XAML and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class OrderSummaryPage : MvxContentPage<OrderSummaryViewModel>
    {
        public OrderSummaryPage()
        {
            InitializeComponent();
            // Takes effect only when the page is hosted in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
