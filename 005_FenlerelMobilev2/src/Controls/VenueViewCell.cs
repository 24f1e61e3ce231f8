using Xamarin.Forms;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A venue on the home list: name, subtitle, distance and a "Closed" mark. The entry's
    /// later changes (distance, closed) show as they happen.
    /// </summary>
    public class VenueViewCell : ViewCell
    {
        public static readonly BindableProperty VenueProperty =
            BindableProperty.Create(nameof(Venue), typeof(HomeViewModel.VenueEntry), typeof(VenueViewCell), null);

        public VenueViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label(this, "Venue.Venue.Name"),
                CellViews.Label(this, "Venue.Subtitle", color: Color.Gray),
                CellViews.Label(this, "Venue.Distance", color: Color.Gray),
                CellViews.Flag(this, "Venue.IsClosed", "Closed", Color.Red));
        }

        public HomeViewModel.VenueEntry Venue
        {
            get { return (HomeViewModel.VenueEntry)GetValue(VenueProperty); }
            set { SetValue(VenueProperty, value); }
        }
    }
}
