/*
 * Groups filter definitions under a metadata namespace, where each definition ties a metadata key
 * to a search filter type and can pass raw values through an optional converter before display.
 */
using System.Collections.Generic;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class MetadataAcap
    {
        /// <summary>
        /// Only appended to the topic when non-empty; nothing in this class sets it, so EventTopic
        /// equals NameSpace unless it is assigned.
        /// </summary>
        private string eventName = string.Empty;

        /// <summary>
        /// The copy shares the same FilterDefinitions list, not a new one, so adding or removing
        /// definitions through either object affects both.
        /// </summary>
        public MetadataAcap(MetadataAcap acap)
        {
            this.NameSpace = acap.NameSpace;
            this.FilterDefinitions = acap.FilterDefinitions;
        }

        public MetadataAcap(string nameSpace, List<AcapFilterDefinition> filterDefinitions)
        {
            this.NameSpace = nameSpace;
            this.FilterDefinitions = filterDefinitions;
        }
        
        public string NameSpace { get; }
        /// <summary>
        /// With NameSpace "a.b" and eventName "x" this yields "a.b.x"; with an empty eventName it
        /// yields "a.b".
        /// </summary>
        public string EventTopic { 
            get 
            {
                if (!string.IsNullOrEmpty(eventName))
                {
                    return this.NameSpace + "." + eventName;
                }
                return NameSpace;
            }
        }
        
        public List<AcapFilterDefinition> FilterDefinitions { get; } 

    }


    public class AcapFilterDefinition
    {
        private IFilterValueConverter converter;

        public AcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
        {
            this.FilterType = filterType;
            this.MetadataKey = metadataKey;
            this.converter = converter;
        }

        public SearchFilterType FilterType { get; private set; } 
        public string MetadataKey { get; private set; } 
        /// <summary>
        /// Without a converter the raw value is returned unchanged.
        /// </summary>
        public string GetValue(string value)
        {
            if (converter != null)
                return converter.GetValue(value);
            else
                return value;
        }
    }
}
