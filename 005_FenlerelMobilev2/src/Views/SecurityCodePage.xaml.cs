/*
 * Defines a Rg.Plugins.Popup popup page whose content comes entirely from its compiled XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;

namespace Fenlerel.Mobile.v2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class SecurityCodePage : PopupPage
	{
		public SecurityCodePage()
		{
			// Builds the XAML-declared controls, so named elements stay null until this call runs.
			InitializeComponent();
		}
	}
}
