/*
 * Immutable wrapper for a response whose "flags" property lists FeatureFlag entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Vapix.FeatureFlags
{
    [Localizable(false)]
    [DataContract]
    internal class ListResponseData

    {
        /// <summary>
        /// Json.NET builds instances through this constructor because Flags has no setter. It
        /// matches the parameter flags to the JSON property by name.
        /// </summary>
        [JsonConstructor]
        public ListResponseData(List<FeatureFlag> flags)
        {
            Flags = flags;
        }

        [DataMember(Name = ("flags"))]
        public List<FeatureFlag> Flags { get; }
    }
}
