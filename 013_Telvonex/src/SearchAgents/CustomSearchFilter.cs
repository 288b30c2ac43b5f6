using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    /// <summary>
    /// Base of the agents' own filters: the filter type tells which metadata the filter is matched
    /// with. In a forensic search the library asks the filter whether an object passes it.
    /// </summary>
    public abstract class CustomSearchFilter : SearchFilter, IVideoObjectFilter
    {
        public SearchFilterType FilterType { get; set; }

        /// <summary>
        /// The value as the user sees it, e.g. the names of the selected options.
        /// </summary>
        public virtual string GetDisplayValue(FilterValueBase value)
        {
            switch (value)
            {
                case StringFilterValue text:
                    return text.Text;
                case SelectionFilterValue selection:
                    var names = GetOptionNames();
                    return string.Join(", ", selection.SelectedIds.Select(id => names.TryGetValue(id, out var name) ? name : id.ToString()));
                case DoubleRangeFilterValue range:
                    return string.Format(CultureInfo.InvariantCulture, "{0} - {1}", range.Low, range.High);
                case DoubleFilterValue number:
                    return number.Value.ToString(CultureInfo.InvariantCulture);
                default:
                    return value?.ToString() ?? string.Empty;
            }
        }

        public virtual bool IsMatch(VideoObject videoObject, IReadOnlyCollection<FilterValueBase> filterValues)
        {
            return VideoObjectFilterRules.IsMatch(FilterType, videoObject, filterValues);
        }

        private Dictionary<System.Guid, string> GetOptionNames()
        {
            switch (GetFilterConfiguration())
            {
                case ListSelectionFilterConfiguration list:
                    return list.Items;
                case TagFilterConfiguration tags:
                    return tags.Items.ToDictionary(o => o.Id, o => o.Description);
                case ColorFilterConfiguration colors:
                    return colors.Options.ToDictionary(o => o.Id, o => o.Description);
                default:
                    return new Dictionary<System.Guid, string>();
            }
        }
    }
}
