/*
 * Describes a metadata-producing acap by its source kind, namespace and filter definitions;
 * EventTopic gives the topic string that events are compared against.
 */
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Metadata
{
    public class MetadataAcap
    {
        private readonly string eventName = string.Empty;

        /// <summary>
        /// Copies field values, but the FilterDefinitions list is shared with the source object
        /// rather than duplicated.
        /// </summary>
        public MetadataAcap(MetadataAcap acap)
        {
            this.DataSourceType = acap.DataSourceType;
            this.NameSpace = acap.NameSpace;
            this.FilterDefinitions = acap.FilterDefinitions;
        }

        public MetadataAcap(
            DataSourceType dataSourceType,
            string nameSpace,
            List<AcapFilterDefinition> filterDefinitions)
        {
            this.DataSourceType = dataSourceType;
            this.NameSpace = nameSpace;
            this.FilterDefinitions = filterDefinitions;
        }

        public DataSourceType DataSourceType { get; }

        public string NameSpace { get; }

        /// <summary>
        /// Returns NameSpace alone when eventName is empty; otherwise returns NameSpace and
        /// eventName joined by a dot.
        /// </summary>
        public string EventTopic
        {
            get
            {
                if (string.IsNullOrEmpty(this.eventName))
                {
                    return this.NameSpace;
                }

                return this.NameSpace + "." + this.eventName;
            }
        }

        public List<AcapFilterDefinition> FilterDefinitions { get; }
    }
}
