/*
 * Xamarin.Forms page bound through MvvmCross to ViewPaymentMethodViewModel; it builds its XAML
 * layout, then hides the navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;
namespace Fenlerel.Mobile.v2.Views
{
    public partial class ViewPaymentMethodPage : MvxContentPage<ViewPaymentMethodViewModel>
    {
        public ViewPaymentMethodPage ()
        {
            InitializeComponent ();
			// Takes effect only when this page is hosted inside a NavigationPage.
			NavigationPage.SetHasNavigationBar(this, false);

        }
    }
}
