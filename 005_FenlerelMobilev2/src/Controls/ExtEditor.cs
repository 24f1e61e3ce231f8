using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The app's Editor (the order notes); it adds nothing to Editor.
    /// </summary>
    public class ExtEditor : Editor
    {
    }
}
