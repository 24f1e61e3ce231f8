/*
 * Shows MerchantViewModel as a tab of the tabbed page. The constructor loads the XAML layout and
 * then hides the navigation bar for this page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab)]
    public partial class MerchantPage : MvvmCross.Forms.Views.MvxContentPage<MerchantViewModel>
    {
        public MerchantPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
