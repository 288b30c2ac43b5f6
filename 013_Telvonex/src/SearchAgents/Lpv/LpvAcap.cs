/*
 * Describes a camera analytics application by its namespace and an optional mapping from search
 * filter kinds to metadata key strings, and builds an event topic from that namespace.
 */
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// ACAP definions on cameras
    /// </summary>
    internal class LpvAcap
    {
        private string eventName = string.Empty;
        /// <summary>
        /// Copies only the references, so both instances share the same dictionary and a change
        /// made through one shows in the other.
        /// </summary>
        public LpvAcap(LpvAcap acap)
        {
            this.NameSpace = acap.NameSpace;
            this.FilterMetadataKeys = acap.FilterMetadataKeys;
        }

        /// <summary>
        /// The mapping defaults to null, so callers must check FilterMetadataKeys for null before
        /// looking up a filter.
        /// </summary>
        public LpvAcap(string nameSpace, Dictionary<LpvSearchFilterType, string> filterMetadataKeys = null)
        {
            this.NameSpace = nameSpace;
            this.FilterMetadataKeys = filterMetadataKeys;
        }

        public string NameSpace { get; }
        public string EventTopic
        {
            get
            {
                if (!string.IsNullOrEmpty(eventName))
                    return this.NameSpace + "." + eventName;
                else
                    return this.NameSpace;
            }
        }

        /// <summary>
        /// Available metadata key mapping to real ACAP implementation
        /// </summary>
        public Dictionary<LpvSearchFilterType, string> FilterMetadataKeys { get; }
    }

    /// <summary>
    /// Available filters for ACAP's
    /// </summary>
    public enum LpvSearchFilterType
    {
        /// <summary>
        /// These values are the keys of FilterMetadataKeys.
        /// </summary>
        LicencePlate,
        Country,
        Color,
        Brand,
        Model,
        Direction
    }
}
