/*
 * Exposes whether the on-screen keyboard is currently visible.
 */
namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IKeyboardService
    {
        bool IsVisible { get; }
    }
}
