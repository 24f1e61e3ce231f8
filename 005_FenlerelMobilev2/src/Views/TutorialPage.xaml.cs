/*
 * Presents the tutorial screen for TutorialViewModel as an unwrapped content page that stays in
 * navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = false)]
    public partial class TutorialPage : MvxContentPage<TutorialViewModel>
    {
        public TutorialPage()
        {
            InitializeComponent();
            // Hides the bar that an enclosing navigation page would otherwise show above this
            // page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
