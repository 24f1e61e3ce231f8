// Stand-in for Rg.Plugins.Popup (not served here): the popup page the app's five popups derive from, with the
// properties their XAML sets. Nothing is drawn; PopupNavigation shows and hides it.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public PaddingSide SystemPaddingSides { get; set; } = PaddingSide.Left | PaddingSide.Top | PaddingSide.Right | PaddingSide.Bottom;
        public bool HasSystemPadding { get; set; } = true;
        public IPopupAnimation Animation { get; set; }
    }
}
