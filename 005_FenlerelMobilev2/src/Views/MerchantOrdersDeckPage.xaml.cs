/*
 * A content page bound to MerchantOrdersDeckViewModel, which MvvmCross presents as a tab of a
 * tabbed page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MerchantOrdersDeckPage : MvxContentPage<MerchantOrdersDeckViewModel>
    {
        public MerchantOrdersDeckPage()
        {
            InitializeComponent();

            // Hides the bar that a wrapping NavigationPage would otherwise show above this tab.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
