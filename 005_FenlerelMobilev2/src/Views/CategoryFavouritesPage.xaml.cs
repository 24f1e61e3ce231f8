/*
 * Defines a popup page whose constructor loads its XAML layout and turns off the navigation bar.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Enums;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class CategoryFavouritesPage : PopupPage
    {
        public CategoryFavouritesPage()
        {
            InitializeComponent();
            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
