using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The table of the form pages; it adds nothing to TableView.
    /// </summary>
    public class ExtTableView : TableView
    {
    }
}
