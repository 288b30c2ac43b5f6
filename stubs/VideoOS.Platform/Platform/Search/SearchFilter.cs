// Stand-in for the VMS SDK (VideoOS.*): the base of one filter a search agent offers: it makes its values and says how they are edited. See the README.
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    public abstract class SearchFilter
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>Whether the user may add more than one value of the filter to a search.</summary>
        public bool AllowMultipleValues { get; set; }

        /// <summary>Whether the value is edited in the filter list itself rather than in a pop-up.</summary>
        public bool UseInlineEdit { get; set; }

        public abstract FilterValueBase CreateValue();

        public abstract void ResetValue(FilterValueBase value);

        public abstract FilterConfigurationBase GetFilterConfiguration();
    }
}
