/*
 * MvvmCross Forms page typed to ChangePasswordViewModel that builds its XAML layout and hides the
 * navigation bar.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class ChangePasswordPage : MvxContentPage<ChangePasswordViewModel>
    {
        public ChangePasswordPage() : base()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
