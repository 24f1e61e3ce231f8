/*
 * Pairs an address with a date kept as a plain string.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class DirectorAddressDto
    {
        public string Date { get; set; }
        public AddressDto Address { get; set; }
    }
}
