/*
 * Carries two decimal values, High and Low, for average transaction value.
 */
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class AverageTransactionValueDto
    {
        public decimal High { get; set; }
        public decimal Low { get; set; }
    }
}
