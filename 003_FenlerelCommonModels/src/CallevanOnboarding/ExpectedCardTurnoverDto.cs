/*
 * Carries High and Low decimal values for expected card turnover.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class ExpectedCardTurnoverDto
    {
        public decimal High { get; set; }
        public decimal Low { get; set; }
    }
}
