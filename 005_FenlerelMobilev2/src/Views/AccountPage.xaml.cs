/*
 * Account tab page bound to AccountViewModel, which MvvmCross presents as one tab of a tabbed
 * page, with XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Fenlerel.Mobile.v2.ViewModels;
using MvvmCross.Forms.Views;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : MvxContentPage<AccountViewModel>
    {
        public AccountPage()
        {
            InitializeComponent();
            // Hides the navigation bar if this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
