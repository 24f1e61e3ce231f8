using SearchPlaces;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The home page's places search bar; it adds nothing to PlacesBar.
    /// </summary>
    public class ExtPlacesBar : PlacesBar
    {
    }
}
