// Stand-in for SearchPlaces (Google Places autocomplete, not served here): the places search of HomePage.xaml.cs.
// Instead of Google Places it searches a list shipped with the assembly (places.json, an embedded resource:
// id, description, latitude, longitude of real UK places).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SearchPlaces
{
    public class AutoCompleteResult
    {
        public List<AutoCompletePrediction> AutoCompletePlaces { get; set; }
    }

    public class AutoCompletePrediction
    {
        public string Place_ID { get; set; }

        public string Description { get; set; }
    }

    public class Place
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Places
    {
        /// <summary>
        /// The place of a prediction's Place_ID, or null when the id is unknown. The key is accepted and unused.
        /// </summary>
        public static Task<Place> GetPlace(string placeID, string apiKey)
        {
            var entry = PlaceList.Entries.FirstOrDefault(e => string.Equals(e.Id, placeID, StringComparison.Ordinal));
            var place = entry == null ? null : new Place { Latitude = entry.Latitude, Longitude = entry.Longitude };
            return Task.FromResult(place);
        }
    }

    /// <summary>
    /// The shipped list, read once from the embedded places.json.
    /// </summary>
    static class PlaceList
    {
        const string ResourceName = "SearchPlaces.places.json";

        static readonly Lazy<List<Entry>> entries = new Lazy<List<Entry>>(Load);

        public static IReadOnlyList<Entry> Entries => entries.Value;

        /// <summary>
        /// Entries whose description contains the text, ignoring case; none for blank text.
        /// </summary>
        public static List<AutoCompletePrediction> Search(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<AutoCompletePrediction>();
            }
            var term = text.Trim();
            return Entries
                .Where(e => e.Description.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(e => new AutoCompletePrediction { Place_ID = e.Id, Description = e.Description })
                .ToList();
        }

        static List<Entry> Load()
        {
            using (var stream = typeof(PlaceList).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException($"Embedded resource {ResourceName} is missing");
                }
                using (var reader = new StreamReader(stream))
                {
                    return JsonConvert.DeserializeObject<List<Entry>>(reader.ReadToEnd());
                }
            }
        }

        public class Entry
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("latitude")]
            public double Latitude { get; set; }

            [JsonProperty("longitude")]
            public double Longitude { get; set; }
        }
    }
}
