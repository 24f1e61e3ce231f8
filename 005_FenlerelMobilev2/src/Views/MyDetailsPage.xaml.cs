/*
 * Code-behind for a build-time-compiled XAML page that loads its markup and hides the navigation
 * bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDetailsPage
    {
        public MyDetailsPage()
        {
            InitializeComponent();

            // Takes effect only when the page is hosted in a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
