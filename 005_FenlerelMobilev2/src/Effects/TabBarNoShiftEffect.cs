using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Effects
{
    /// <summary>
    /// Asks the platform to show every tab's title without the shifting animation (Android bottom
    /// tabs). No platform registers the effect here, so it resolves to no effect.
    /// </summary>
    public class TabBarNoShiftEffect : RoutingEffect
    {
        public TabBarNoShiftEffect()
            : base("Fenlerel.TabBarNoShiftEffect")
        {
        }
    }
}
