// Stand-in for Xamarin.Forms.GoogleMaps (not served here): the map view of HomePage, without a renderer. It keeps
// its pins and its camera: the camera follows InitialCameraUpdate until the first AnimateCamera and then
// follows those. Nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty InitialCameraUpdateProperty =
            BindableProperty.Create(nameof(InitialCameraUpdate), typeof(CameraUpdate), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).OnInitialCameraUpdateChanged((CameraUpdate)newValue));

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        private static readonly BindablePropertyKey CameraPositionPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CameraPosition), typeof(CameraPosition), typeof(Map), null);

        public static readonly BindableProperty CameraPositionProperty = CameraPositionPropertyKey.BindableProperty;

        private bool cameraMoved;

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public CameraUpdate InitialCameraUpdate
        {
            get => (CameraUpdate)GetValue(InitialCameraUpdateProperty);
            set => SetValue(InitialCameraUpdateProperty, value);
        }

        public bool MyLocationEnabled
        {
            get => (bool)GetValue(MyLocationEnabledProperty);
            set => SetValue(MyLocationEnabledProperty, value);
        }

        /// <summary>Where the camera is now (null until a camera update arrives).</summary>
        public CameraPosition CameraPosition
        {
            get => (CameraPosition)GetValue(CameraPositionProperty);
            private set => SetValue(CameraPositionPropertyKey, value);
        }

        public Task AnimateCamera(CameraUpdate cameraUpdate, TimeSpan? duration = null)
        {
            cameraMoved = true;
            CameraPosition = cameraUpdate.CameraPosition;
            return Task.CompletedTask;
        }

        private void OnInitialCameraUpdateChanged(CameraUpdate cameraUpdate)
        {
            if (!cameraMoved && cameraUpdate != null)
            {
                CameraPosition = cameraUpdate.CameraPosition;
            }
        }
    }
}
