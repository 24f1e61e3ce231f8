/*
 * An empty interface: implementing it requires providing no members at all.
 */
namespace Fenlerel.Legacy.MobileApi.ApiModels.Interfaces
{
    public interface IAPIException
    {
    }
}
