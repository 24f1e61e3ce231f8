/*
 * Text segment with its offset, mapped from the JSON keys offset and value.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class Term
    {
        [JsonProperty("offset")]
        public long Offset { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

}
