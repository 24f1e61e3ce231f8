/*
 * Print job kinds, one letter each; with no converter attribute, Json.NET writes them as numbers
 * by default.
 */
namespace Fenlerel.Common.DomainClasses
{
    using System.ComponentModel;

    public enum PrinterJobType
    {
        [Description("Test")]
        T,
        [Description("Order Ticket")]
        O,
        [Description("Receipt")]
        R,
    }
}
