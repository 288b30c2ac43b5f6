// Stand-in for the VMS SDK (VideoOS.*): the group of filters a search agent offers. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Search
{
    public class SearchFilterCategory
    {
        public SearchFilterCategory()
        {
        }

        protected SearchFilterCategory(string name, IEnumerable<SearchFilter> searchFilters)
        {
            Name = name;
            SearchFilters = (searchFilters ?? Enumerable.Empty<SearchFilter>()).ToList();
        }

        public string Name { get; }

        public List<SearchFilter> SearchFilters { get; } = new List<SearchFilter>();
    }
}
