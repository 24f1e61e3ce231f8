/*
 * Backs a popup page built from compiled XAML that turns off its navigation bar when constructed.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Converters.TypeConverters;
using Rg.Plugins.Popup.Enums;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : Rg.Plugins.Popup.Pages.PopupPage
    {
		public CategoryPage()
        {
			// Builds the XAML-defined content before the navigation bar setting below is applied.
			InitializeComponent();
	     	NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
