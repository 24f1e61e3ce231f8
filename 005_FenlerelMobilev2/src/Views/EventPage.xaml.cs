/*
 * MvvmCross page bound to EventViewModel that builds its XAML layout and hides the navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class EventPage : MvxContentPage<EventViewModel>
    {
        public EventPage()
        {
            InitializeComponent();

            // This only has an effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
