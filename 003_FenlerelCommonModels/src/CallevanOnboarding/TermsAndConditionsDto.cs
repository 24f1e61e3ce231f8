/*
 * Holds a title, description and URL for one terms-and-conditions entry.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class TermsAndConditionsDto
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }
}
