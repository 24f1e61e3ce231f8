/*
 * An empty interface: implementing it requires providing no members at all.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces
{
    public interface IPlaceOrder
    {
    }
}
