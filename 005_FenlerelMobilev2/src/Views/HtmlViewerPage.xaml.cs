/*
 * Shows HTML in a navigation-wrapped web view and passes https and mailto links to the device
 * launcher; other URLs, such as plain http, load in the view.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;
using xe = Xamarin.Essentials;

namespace Fenlerel.Mobile.v2.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, Animated = true)]
    public partial class HtmlViewerPage : MvxContentPage<HtmlViewerViewModel>
    {

        public HtmlViewerPage()
        {
            InitializeComponent();
            webView.Navigating += async (s, e) =>
            {
                if (e.Url.StartsWith("https") || e.Url.StartsWith("mailto"))
                {
                    // Cancel must be set before the await, because the handler returns control to
                    // the web view at its first await.
                    e.Cancel = true;
                    try
                    {
                        // If launching throws, the link is simply not opened.
                        await xe.Launcher.OpenAsync(new Uri(e.Url));
                    }
                    catch (Exception)
                    {
                    }
                }
            };
        }
    }

}
