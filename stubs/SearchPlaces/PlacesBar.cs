// Stand-in for SearchPlaces (Google Places autocomplete, not served here): the search bar the app's ExtPlacesBar
// derives from (HomePage.xaml). On each text change it raises PlacesRetrieved with the places of the shipped list
// whose description contains the text.
using Xamarin.Forms;

namespace SearchPlaces
{
    public delegate void PlacesRetrievedEventHandler(object sender, AutoCompleteResult result);

    public class PlacesBar : SearchBar
    {
        public PlacesBar()
        {
            TextChanged += OnTextChanged;
        }

        public event PlacesRetrievedEventHandler PlacesRetrieved;

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var result = new AutoCompleteResult { AutoCompletePlaces = PlaceList.Search(e.NewTextValue) };
            PlacesRetrieved?.Invoke(this, result);
        }
    }
}
