// Stand-in for the VMS SDK (VideoOS.*): the values the user chose for the filters of a search. See the README.
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    public class SearchCriteria
    {
        private readonly Dictionary<SearchFilter, List<FilterValueBase>> filterValues = new Dictionary<SearchFilter, List<FilterValueBase>>();

        /// <summary>The filters that have at least one value.</summary>
        public IEnumerable<SearchFilter> Filters => filterValues.Where(f => f.Value.Count > 0).Select(f => f.Key).ToList();

        /// <summary>The values chosen for the filter; none when the user did not add the filter.</summary>
        public IReadOnlyCollection<FilterValueBase> GetFilterValues(SearchFilter filter)
        {
            return filter != null && filterValues.TryGetValue(filter, out List<FilterValueBase> values) ? values.ToList() : new List<FilterValueBase>();
        }

        /// <summary>Sets the filter's values (the Smart Client does, from what the user chose).</summary>
        public void SetFilterValues(SearchFilter filter, IEnumerable<FilterValueBase> values)
        {
            filterValues[filter] = new List<FilterValueBase>(values);
        }
    }
}
