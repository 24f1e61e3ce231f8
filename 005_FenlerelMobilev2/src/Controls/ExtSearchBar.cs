using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The app's SearchBar (venue search on the home page); it adds nothing to SearchBar.
    /// </summary>
    public class ExtSearchBar : SearchBar
    {
    }
}
