/*
 * Code-behind for a signup screen whose view model type, SignupViewModel, MvvmCross resolves
 * through the generic base class.
 */
using Fenlerel.Mobile.v2.ViewModels;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupPage : MvxContentPage<SignupViewModel>
    {
        public SignupPage()
        {
            InitializeComponent();

            // Takes effect only while the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
