/*
 * Starts and stops geolocation updates once the when-in-use location permission is granted, keeps
 * the most recent position and publishes each new fix as a LocationMessage. The change and error
 * handlers are attached only after StartListening succeeds. They then update LatestPosition and
 * HasPermissions, which becomes false on any position error. StopListening detaches both handlers
 * before stopping the geolocator.
 */
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Messaging = Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.Services
{
	public class LocationService : ILocationService
	{
		public bool HasPermissions { get; private set; }

		private readonly IMvxLog log;
		private readonly IMvxMessenger messenger;
		Position lastPosition;
		/// <summary>
		/// True only while StartListening is between its guard checks and its finally block; a
		/// second call during that window returns false.
		/// </summary>
		bool settingUpListener;

		public LocationService(IMvxLogProvider logProvider, IMvxMessenger messenger)
		{
			this.log = logProvider.GetLogFor<LocationService>();
			this.messenger = messenger;

			// Fixed starting coordinate, so LatestPosition has a value before the first fix
			// arrives.
			lastPosition = new Position(52.4862, 1.8904);
		}

		/// <summary>
		/// Returns true only if the status ends up Granted; it asks the user only when the current
		/// status is anything else, and any exception counts as not granted.
		/// </summary>
		async System.Threading.Tasks.Task<bool> CheckAndRequestPermission()
		{
			try
			{
				var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
				if (permissionStatus != PermissionStatus.Granted)
				{
					permissionStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
				}

				return permissionStatus == PermissionStatus.Granted;
			}
			catch (System.Exception ex)
			{
				log.Error(ex.Message);
			}
			return false;
		}

		public async System.Threading.Tasks.Task<bool> StartListening()
		{
			if (settingUpListener)
			{
				return false;
			}

			if (IsListening)
				return true;

			var success = false;

			try
			{
				settingUpListener = true;

				if (await CheckAndRequestPermission())
				{
					// Updates are limited to a 15-second minimum interval and a 100-metre minimum
					// distance, without heading.
					success = await CrossGeolocator.Current.StartListeningAsync(System.TimeSpan.FromSeconds(15), 100, false);
				}

				if (success)
				{
					CrossGeolocator.Current.PositionChanged += PositionChanged;
					CrossGeolocator.Current.PositionError += PositionError;
				}
			}
			catch (System.Exception e)
			{
				log.Error(e.Message);
			}
			finally
			{
				settingUpListener = false;
			}

			return success;
		}

		private void PositionError(object sender, PositionErrorEventArgs e)
		{
			HasPermissions = false;
        }

		private void PositionChanged(object sender, PositionEventArgs e)
		{
			HasPermissions = true;
			lastPosition = e.Position;
			this.messenger.Publish(new Messaging.LocationMessage(this, Messaging.LocationMessage.ReasonCode.GpsUpdate, lastPosition.Latitude, lastPosition.Longitude));
        }


		public async System.Threading.Tasks.Task<bool> StopListening()
		{
			CrossGeolocator.Current.PositionChanged -= PositionChanged;
			CrossGeolocator.Current.PositionError -= PositionError;

			return await CrossGeolocator.Current.StopListeningAsync();
		}

		public bool IsListening => CrossGeolocator.Current.IsListening;

		public Position LatestPosition => lastPosition;
	}
}
