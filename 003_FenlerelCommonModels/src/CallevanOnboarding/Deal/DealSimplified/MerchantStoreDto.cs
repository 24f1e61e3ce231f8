/*
 * Holds a store's id, trading name and trading address, which starts null.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding.Deal.DealSimplified
{
    public class MerchantStoreDto
    {
        public string Id { get; set; }
        public string TradingName { get; set; }
        public AddressDto TradingAddress { get; set; }
    }

}
