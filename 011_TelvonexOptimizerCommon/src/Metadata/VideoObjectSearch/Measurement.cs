/*
 * Summary statistics of a numeric series, holding average, maximum and minimum, serializable
 * through Json.NET or DataContract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [Localizable(false)]
    public class Measurement
    {
        /// <summary>
        /// Computes all three values from the series; an empty list throws ArgumentException and a
        /// null list throws NullReferenceException at the Count check. Example: 2, 4, 9 gives
        /// Average 5, Max 9, Min 2.
        /// </summary>
        public Measurement(List<double> dataSerie)
        {
            if (dataSerie.Count == 0)
            {
                throw new ArgumentException("Parameter dataSerie empty");
            }

            Average = dataSerie.Average();
            Max = dataSerie.Max();
            Min = dataSerie.Min();
        }

        /// <summary>
        /// Used by Json.NET to restore stored statistics directly without recomputing them from a
        /// series.
        /// </summary>
        [JsonConstructor]
        public Measurement(double average, double max, double min)
        {
            Average = average;
            Max = max;
            Min = min;
        }

        [DataMember(Name = "Average")]
        public double Average { get; }

        [DataMember(Name = "Max")]
        public double Max { get; }

        [DataMember(Name = "Min")]
        public double Min { get; }
    }
}
