/*
 * Loads the page's XAML layout, binds it through MvvmCross to ForgotPasswordViewModel, and hides
 * the navigation bar.
 */
using Fenlerel.Mobile.v2.ViewModels;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class ForgotPasswordPage : MvxContentPage<ForgotPasswordViewModel>
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();

            // This is a per-page setting, so the bar stays hidden only while this page is shown
            // inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
