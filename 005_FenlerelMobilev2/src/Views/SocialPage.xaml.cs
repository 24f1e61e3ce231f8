/*
 * A MvvmCross Forms content page that the presenter shows as a tab of a tabbed page, with its
 * navigation bar turned off.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab)]
    public partial class SocialPage : MvxContentPage
    {
        public SocialPage()
        {
            // Builds the page's controls from its XAML before the navigation bar setting is
            // applied.
            InitializeComponent();

            // Hide header
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
