/*
 * Shows an MvvmCross page for InstantPayViewModel, built from compiled XAML, with the navigation
 * bar hidden.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using Fenlerel.Mobile.v2.ViewModels;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantPayPage : MvxContentPage<InstantPayViewModel>
    {
        public InstantPayPage()
        {
            InitializeComponent();

            // This only has an effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }

    }
}
