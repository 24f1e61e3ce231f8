/*
 * Shows the terms page laid out in its XAML and bound to TermsViewModel through MvvmCross, with
 * its navigation bar hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class TermsPage : MvxContentPage<TermsViewModel>
    {
        public TermsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
