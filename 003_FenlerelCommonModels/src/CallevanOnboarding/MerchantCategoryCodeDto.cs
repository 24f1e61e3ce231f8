/*
 * Pairs a merchant category code with its description, both strings.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class MerchantCategoryCodeDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
