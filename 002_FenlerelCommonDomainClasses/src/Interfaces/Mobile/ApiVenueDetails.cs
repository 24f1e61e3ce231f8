/*
 * Adds nothing to BaseResponse; it only gives that response type a name.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class ApiVenueDetails : BaseResponse
    {
    }
}
