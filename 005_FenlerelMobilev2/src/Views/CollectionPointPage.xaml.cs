/*
 * Code-behind for a compiled XAML page bound to CollectionPointViewModel through MvvmCross, which
 * builds its layout and hides the navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionPointPage : MvxContentPage<CollectionPointViewModel>
    {
        public CollectionPointPage()
        {
            InitializeComponent();
            // This setting only takes effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
