/*
 * Defines an orders page bound to MyOrdersViewModel, which MvvmCross shows as a tab, with its
 * navigation bar hidden.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Logging;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab)]
    public partial class MyOrdersPage : MvxContentPage<MyOrdersViewModel>
    {
        public MyOrdersPage() : base()
        {
            // Builds the controls declared in the page's XAML, so it must run before code that
            // uses them.
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
