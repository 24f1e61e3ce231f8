/*
 * Contract for position tracking: starting and stopping listening, each returning a bool, the
 * latest position, and the listening and permission states.
 */
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface ILocationService
    {
        Task<bool> StartListening();

        Task<bool> StopListening();

        Position LatestPosition { get; }

        bool IsListening { get; }

        bool HasPermissions { get; }
    }
}
