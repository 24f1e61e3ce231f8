// Stand-in for Xam.Plugin.Geolocator (not served here): a GPS stand-in. Its fixes come from the setting
// STUB_GPS_POSITION ("latitude,longitude", invariant culture, default "52.4862,-1.8904"), read at each use,
// and from the host or a test calling RaisePositionChanged / RaisePositionError.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly GeolocatorImplementation implementation = new GeolocatorImplementation();

        public static IGeolocator Current => implementation;
    }

    /// <summary>
    /// The GPS stand-in behind CrossGeolocator.Current (cast Current to this type to raise fixes or errors).
    /// Starting to listen yields one fix from STUB_GPS_POSITION. LocationService attaches its handlers only after
    /// StartListeningAsync has returned, so that first fix is raised as soon as a PositionChanged handler is
    /// attached (at once when one is attached already).
    /// </summary>
    public class GeolocatorImplementation : IGeolocator
    {
        const string PositionSetting = "STUB_GPS_POSITION";
        const string DefaultPosition = "52.4862,-1.8904";

        readonly object gate = new object();
        EventHandler<PositionEventArgs> positionChanged;
        EventHandler<PositionErrorEventArgs> positionError;
        bool startFixPending;

        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged
        {
            add
            {
                lock (gate)
                {
                    positionChanged += value;
                }
                RaiseStartFixIfPending();
            }
            remove
            {
                lock (gate)
                {
                    positionChanged -= value;
                }
            }
        }

        public event EventHandler<PositionErrorEventArgs> PositionError
        {
            add
            {
                lock (gate)
                {
                    positionError += value;
                }
            }
            remove
            {
                lock (gate)
                {
                    positionError -= value;
                }
            }
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            if (minimumTime < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(minimumTime));
            }
            if (minimumDistance < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minimumDistance));
            }

            lock (gate)
            {
                if (IsListening)
                {
                    throw new InvalidOperationException("This Geolocator is already listening");
                }
                IsListening = true;
                startFixPending = true;
            }
            RaiseStartFixIfPending();
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            lock (gate)
            {
                var wasListening = IsListening;
                IsListening = false;
                startFixPending = false;
                return Task.FromResult(wasListening);
            }
        }

        /// <summary>
        /// Raises PositionChanged with the given fix, as the device would on a new reading.
        /// </summary>
        public void RaisePositionChanged(double latitude, double longitude)
        {
            EventHandler<PositionEventArgs> handlers;
            lock (gate)
            {
                handlers = positionChanged;
            }
            handlers?.Invoke(this, new PositionEventArgs(new Position(latitude, longitude)));
        }

        /// <summary>
        /// Raises PositionError, as the device would when it loses the fix or the permission.
        /// </summary>
        public void RaisePositionError(GeolocationError error)
        {
            EventHandler<PositionErrorEventArgs> handlers;
            lock (gate)
            {
                handlers = positionError;
            }
            handlers?.Invoke(this, new PositionErrorEventArgs(error));
        }

        void RaiseStartFixIfPending()
        {
            lock (gate)
            {
                if (!IsListening || !startFixPending || positionChanged == null)
                {
                    return;
                }
                startFixPending = false;
            }
            var (latitude, longitude) = ReadPositionSetting();
            RaisePositionChanged(latitude, longitude);
        }

        static (double latitude, double longitude) ReadPositionSetting()
        {
            var text = Environment.GetEnvironmentVariable(PositionSetting);
            if (string.IsNullOrWhiteSpace(text))
            {
                text = DefaultPosition;
            }

            var parts = text.Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                && latitude >= -90 && latitude <= 90
                && longitude >= -180 && longitude <= 180)
            {
                return (latitude, longitude);
            }
            throw new FormatException($"{PositionSetting} must be \"latitude,longitude\" in invariant culture, not \"{text}\"");
        }
    }
}
