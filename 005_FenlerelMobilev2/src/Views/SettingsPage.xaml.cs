/*
 * Hides the navigation bar for this settings page, and removes the debug section from its table
 * unless the build is a debug or UAT build.
 */
using System.Collections.Generic;
using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            
            // Both flags must be false, so only builds that are neither debug nor UAT lose the
            // section.
            if (!GlobalSettings.Instance.IsDebugBuild && !GlobalSettings.Instance.IsUATBuild)
            {
                Table.Root.Remove(DebugSection);
            }
        }
    }
}
