/*
 * Maps a search filter kind to the metadata key it reads, with an optional converter that GetValue
 * applies to filter values.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;

namespace Telvonex.SearchAgents.Metadata
{
    public class AcapFilterDefinition
    {
        private readonly IFilterValueConverter converter;

        public AcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
        {
            this.FilterType = filterType;
            this.MetadataKey = metadataKey;
            this.converter = converter;
        }

        public SearchFilterType FilterType { get; private set; }

        public string MetadataKey { get; private set; }

        public IFilterValueConverter Converter => this.converter;

        /// <summary>
        /// Without a converter the value is returned unchanged.
        /// </summary>
        public string GetValue(string value)
        {
            if (this.converter != null)
            {
                return this.converter.GetValue(value);
            }
            return value;
        }
    }
}
