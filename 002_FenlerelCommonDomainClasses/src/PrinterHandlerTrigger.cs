/*
 * Print trigger enum that StringEnumConverter writes to JSON by member name, such as "M" or
 * "OrderCollection", not as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Fenlerel.Common.DomainClasses
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PrinterHandlerTrigger
    {
        [Description("Manual")]
        M,
        [Description("Accept Order")]
        A,
        [Description("Order Collection")]
        OrderCollection,
    }
}
