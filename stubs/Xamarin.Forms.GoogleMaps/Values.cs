// Stand-in for Xamarin.Forms.GoogleMaps (not served here): the plain map values HomeViewModel builds (positions,
// pins, camera updates, marker icons).
namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString()
        {
            return $"{Latitude},{Longitude}";
        }
    }

    public enum PinType
    {
        Place
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName)
        {
            BundleName = bundleName;
        }

        /// <summary>The name of the bundled image the marker shows.</summary>
        public string BundleName { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName)
        {
            return new BitmapDescriptor(bundleName);
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }
        public double Zoom { get; }

        public override string ToString()
        {
            return $"{Target} zoom {Zoom}";
        }
    }

    public sealed class CameraUpdate
    {
        internal CameraUpdate(CameraPosition cameraPosition)
        {
            CameraPosition = cameraPosition;
        }

        /// <summary>Where the camera goes.</summary>
        public CameraPosition CameraPosition { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(cameraPosition);
        }
    }

    // HomePage.xaml.cs aliases this type and uses nothing of it.
    public class Polygon
    {
    }
}

namespace Xamarin.Forms.Extensions
{
    // OrderDetailsViewModel.cs imports this namespace (absent from Xamarin.Forms 5) and uses nothing from it.
    internal static class NamespacePlaceholder
    {
    }
}
