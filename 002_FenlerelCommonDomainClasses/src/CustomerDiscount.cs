/*
 * Carries a single staff discount percentage, the same field that Customer holds.
 */
namespace Fenlerel.Common.DomainClasses
{
    public class CustomerDiscount
    {
        public int StaffDiscountPercentage { get; set; }
    }
}
