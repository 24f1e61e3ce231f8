/*
 * Two pricing modes, Modify as 0 and Override as 1, by declaration order.
 */
namespace Fenlerel.Common.DomainClasses
{
    public enum PricingMethods
    {
        Modify,
        Override
    }
}
