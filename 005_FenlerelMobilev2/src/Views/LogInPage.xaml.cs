/*
 * Login page bound by MvvmCross to LoginViewModel; its constructor loads the XAML layout and hides
 * the navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Services;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class LogInPage : MvxContentPage<LoginViewModel>
    {
        public LogInPage()
        {
            InitializeComponent();

            // This takes effect only when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
