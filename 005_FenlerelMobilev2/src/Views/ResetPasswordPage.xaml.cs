/*
 * Code-behind for an MvvmCross Forms page typed to ResetPasswordViewModel, whose constructor loads
 * the compiled XAML and hides the navigation bar.
 */
using MvvmCross.Forms.Bindings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Effects;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : MvvmCross.Forms.Views.MvxContentPage<ResetPasswordViewModel>
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
            // The attached property only takes effect when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
