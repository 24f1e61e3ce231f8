// Stand-in for Rg.Plugins.Popup (not served here): the animation and enum types the popups' XAML sets. Values are
// kept, nothing is animated.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    [System.Flags]
    public enum PaddingSide
    {
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8
    }

    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Top,
        Right,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // HomePage.xaml.cs, SettingsPage.xaml.cs and SecurityCodePage.xaml.cs import this namespace and use nothing from it.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rg.Plugins.Popup.Converters.TypeConverters
{
    // CategoryPage.xaml.cs imports this namespace and uses nothing from it.
    internal static class NamespacePlaceholder
    {
    }
}
