/*
 * Classes that mirror a distance-matrix JSON reply: lists of origin and destination addresses,
 * rows of elements, and a status string. Each element holds a distance and a duration, each given
 * as display text plus an integer value. Property names match the JSON keys directly, with no
 * JsonProperty attributes.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Mobile
{
    public class DistanceMatrixModels_Distance
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    public class DistanceMatrixModels_Duration
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    public class DistanceMatrixModels_Element
    {
        public DistanceMatrixModels_Distance distance { get; set; }
        public DistanceMatrixModels_Duration duration { get; set; }
        public string status { get; set; }
    }

    public class DistanceMatrixModels_Row
    {
        public List<DistanceMatrixModels_Element> elements { get; set; }
    }

    public class DistanceMatrixModels
    {
        public List<string> destination_addresses { get; set; }
        public List<string> origin_addresses { get; set; }
        public List<DistanceMatrixModels_Row> rows { get; set; }
        public string status { get; set; }
    }
}
