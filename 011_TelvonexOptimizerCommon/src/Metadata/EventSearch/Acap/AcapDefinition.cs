/*
 * Read-only description that pairs an ACAP type with the exact event topic it publishes and its
 * filter definitions; LpvEventSearcher maps an incoming event to its AcapType by comparing this
 * topic with the event's topic through ordinal string equality.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class AcapDefinition
    {
        /// <summary>
        /// Copy constructor: the filter list is shared by reference, so later changes to it show in
        /// both instances, and a null argument throws NullReferenceException.
        /// </summary>
        public AcapDefinition(AcapDefinition acapDefinition)
        {
            AcapType = acapDefinition.AcapType;
            EventTopic = acapDefinition.EventTopic;
            FilterDefinitions = acapDefinition.FilterDefinitions;
        }

        public AcapDefinition(AcapType acapType, string eventTopic, List<IAcapFilterDefinition> filterDefinitions)
        {
            AcapType = acapType;
            EventTopic = eventTopic;
            FilterDefinitions = filterDefinitions;
        }

        public AcapType AcapType { get; }
        public string EventTopic { get; }
        public List<IAcapFilterDefinition> FilterDefinitions { get; }
    }
}
