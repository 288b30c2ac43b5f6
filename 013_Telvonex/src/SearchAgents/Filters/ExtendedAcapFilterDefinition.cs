using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// The metadata key (and converter) of an ACAP that a search filter type is matched with.
    /// </summary>
    public class ExtendedAcapFilterDefinition : Metadata.AcapFilterDefinition, IAcapFilterDefinition
    {
        public ExtendedAcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
            : base(filterType, metadataKey, converter)
        {
        }
    }
}
