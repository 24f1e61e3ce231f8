/*
 * Shows a web page with a spinner that runs while a navigation is in progress and stops when it
 * finishes. After each load, a script adds a viewport meta tag that fixes the page at device width
 * and turns off zooming.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class AddPaymentMethodPage : MvxContentPage<AddPaymentMethodViewModel>
    {
        public AddPaymentMethodPage()
        {
            // Must run first, since it creates myWebView and activityIndicator.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            string jsScalling = "var meta = document.createElement('meta');meta.content='width=device-width,initial-scale=1.0,minimum-scale=1.0,maximum-scale=1.0,user-scalable=no';meta.name='viewport';document.getElementsByTagName('head')[0].appendChild(meta);";
            // The call is not awaited, so the spinner hides without waiting for the script to
            // finish.
            myWebView.EvaluateJavaScriptAsync(jsScalling);
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

        public void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            activityIndicator.IsRunning = true;
            activityIndicator.IsVisible = true;
        }
    }

}
