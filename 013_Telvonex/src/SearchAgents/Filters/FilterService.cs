/*
 * Turns search filters into what an ACAP's event metadata is searched with. IsAcapCompatible and
 * GetAcapFilterDefinition look up an ACAP's filter definitions by filter type.
 * GetFilterStringValues reads the values set for one filter from the search criteria and yields
 * the texts to look for, taking each selected option's text for the data source that the ACAP type
 * maps to.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    public class FilterService : IFilterService
    {
        public bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> filters)
        {
            // An empty filter list gives true, since All holds when there are no elements. A
            // single filter type the ACAP lacks makes the whole ACAP incompatible.
            return filters.All(f => GetAcapFilterDefinition(acap, f.FilterType) != null);
        }

        public ExtendedAcapFilterDefinition GetAcapFilterDefinition(AcapDefinition acap, SearchFilterType filterType)
        {
            // Only definitions of the extended type count. When several share a filter type, the
            // first in the ACAP's list wins.
            return acap.FilterDefinitions.OfType<ExtendedAcapFilterDefinition>().FirstOrDefault(d => d.FilterType == filterType);
        }

        public List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter, AcapType acapType)
        {
            var result = new List<string>();
            // Values that are neither text nor selection add nothing to the result.
            foreach (FilterValueBase value in searchCriteria.GetFilterValues(filter))
            {
                if (value is StringFilterValue text)
                {
                    // Blank text is skipped and the rest trimmed, so "  AB123 " gives "AB123" and
                    // "   " gives nothing.
                    if (!string.IsNullOrWhiteSpace(text.Text))
                    {
                        result.Add(text.Text.Trim());
                    }
                }
                else if (value is SelectionFilterValue selection)
                {
                    // Each option holds the text to search for, per data source when the ACAPs
                    // write it differently.
                    result.AddRange(GetSelectedValues(filter, selection)
                        .Where(v => v != null && v.IsSet)
                        .Select(v => acapType == AcapType.ListValue ? v.ToString() : v.GetValue(ToDataSourceType(acapType))));
                }
            }

            return result;
        }

        /// <summary>
        /// Each of the three supported filter kinds turns the selected ids into option values; any
        /// other filter kind yields none.
        /// </summary>
        private static IEnumerable<FilterValueWrapper> GetSelectedValues(CustomSearchFilter filter, SelectionFilterValue selection)
        {
            switch (filter)
            {
                case SelectionFilter selectionFilter:
                    return selectionFilter.GetValues(selection.SelectedIds);
                case TagFilter tagFilter:
                    return tagFilter.GetValues(selection.SelectedIds);
                case TwoChoicesFilter twoChoicesFilter:
                    // A two-choice filter gives a single value; the caller's null and IsSet checks
                    // drop it when nothing usable comes back.
                    return new[] { twoChoicesFilter.GetValue(selection.SelectedIds) };
                default:
                    return Enumerable.Empty<FilterValueWrapper>();
            }
        }

        private static DataSourceType ToDataSourceType(AcapType acapType)
        {
            // Picks the data source whose text a selected option gives. Both Cammra types share
            // one source, and any ACAP type not listed falls to Alpv.
            switch (acapType)
            {
                case AcapType.FfGroup:
                    return DataSourceType.Lpr;
                case AcapType.FfGroupCammra:
                case AcapType.FfGroupCammraAi:
                    return DataSourceType.Cammra;
                case AcapType.Vaxtor:
                    return DataSourceType.Vaxtor;
                case AcapType.Container:
                    return DataSourceType.VaxtorContainer;
                default:
                    return DataSourceType.Alpv;
            }
        }
    }
}
