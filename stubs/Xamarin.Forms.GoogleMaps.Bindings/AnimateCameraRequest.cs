// Stand-in for Xamarin.Forms.GoogleMaps.Bindings (not served here): a camera request a view model holds; an
// AnimateCameraBehavior bound to it moves its map. With no map bound, AnimateCamera completes and nothing moves.
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public class AnimateCameraRequest
    {
        internal Func<CameraUpdate, TimeSpan?, Task> Handler { get; set; }

        public Task AnimateCamera(CameraUpdate cameraUpdate, TimeSpan? duration = null)
        {
            var handler = Handler;
            return handler != null ? handler(cameraUpdate, duration) : Task.CompletedTask;
        }
    }
}
