/*
 * Code-behind for a XAML-compiled page; the constructor loads its markup, then hides the
 * navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentMethodsPage
    {
        public PaymentMethodsPage()
        {
            InitializeComponent ();
            // Takes effect once a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
	}
}
