/*
 * A selection filter over a fixed list of colour options, whose value holds the ids of the chosen
 * options and whose configuration hands the same options to the colour filter control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Colours picked from the options; an object matches with any of them. Starts with none.
    /// </summary>
    public class ColorFilter : CustomSearchFilter
    {
        /// <summary>
        /// The same list is passed by reference to every configuration this filter creates, so a
        /// change to it shows in all of them.
        /// </summary>
        private readonly List<FilterOption> options;

        public ColorFilter(List<FilterOption> options)
        {
            this.options = options;
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }

        /// <summary>
        /// Any value other than a SelectionFilterValue throws ArgumentException, and a matching
        /// value is cleared to no selection.
        /// </summary>
        public override void ResetValue(FilterValueBase value) =>
            (value as SelectionFilterValue ?? throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value)))
            .SetSelectedIds(Enumerable.Empty<Guid>());

        public override FilterConfigurationBase GetFilterConfiguration() => new ColorFilterConfiguration(options);
    }
}
