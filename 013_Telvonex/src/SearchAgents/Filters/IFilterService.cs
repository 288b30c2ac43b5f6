using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Filters
{
    public interface IFilterService
    {
        /// <summary>
        /// Whether the ACAP has metadata for every one of the filters.
        /// </summary>
        bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> filters);

        /// <summary>
        /// The ACAP's definition of the filter type, or null when it has none.
        /// </summary>
        ExtendedAcapFilterDefinition GetAcapFilterDefinition(AcapDefinition acap, SearchFilterType filterType);

        /// <summary>
        /// The texts searched for with the values chosen for the filter, as the ACAP type writes
        /// them.
        /// </summary>
        List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter, AcapType acapType);
    }
}
