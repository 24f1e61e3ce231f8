/*
 * Printer handler kinds serialized by name through StringEnumConverter, so renaming a member
 * changes the JSON text that is written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Fenlerel.Common.DomainClasses
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PrinterHandlerType
    {
        [Description("Order Ticket")]
        T,
        [Description("Receipt")]
        R,
        [Description("Test")]
        C,
        [Description("Cloud Print")]
        CloudPrint,
    }
}
