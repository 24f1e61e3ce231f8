/*
 * Holds month and year as strings, with no day field.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class DateOfBirthPartsDto
    {
        public string Month { get; set; }
        public string Year { get; set; }
    }

}
