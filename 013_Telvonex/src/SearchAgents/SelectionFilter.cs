/*
 * Custom search filters that present a fixed list of options. SelectionFilter allows several
 * selections and resets to DefaultSelection; TwoChoicesFilter holds exactly two options and yields
 * a value only when one of them is chosen. Both build a list-selection configuration from option
 * ids and descriptions and turn selected ids back into FilterValueWrapper values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class SelectionFilter : CustomSearchFilter
    {
        private readonly List<FilterOption> options;

        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();

        public SelectionFilter(List<FilterOption> options)
        {
            AllowMultipleValues = true;
            this.options = options;
        }

        /// <summary>
        /// Returns values in option order, not selection order; ids with no matching option are
        /// ignored, and an empty selection gives an empty list.
        /// </summary>
        public List<FilterValueWrapper> GetValues(IReadOnlyCollection<Guid> selectedGuids) =>
                (from o in options where selectedGuids.Contains(o.Id) select o.Value).ToList();
     
        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }
        /// <summary>
        /// Throws ArgumentException for a null or non-SelectionFilterValue argument;
        /// DefaultSelection ids are applied without checking that they belong to the options list.
        /// </summary>
        public override void ResetValue(FilterValueBase value) =>
                (value as SelectionFilterValue ?? throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value)))
                .SetSelectedIds(DefaultSelection.Select(s => s.Id));

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            var config = new ListSelectionFilterConfiguration();
            foreach (var option in options)
            {
                config.Items.Add(option.Id, option.Description);
            }
            return config;
        }
    }

    public class TwoChoicesFilter : CustomSearchFilter
    {

        private readonly List<FilterOption> options = new List<FilterOption>();


        public TwoChoicesFilter(FilterOption optionA, FilterOption optionB)
        {
            options.Add(optionA);
            options.Add(optionB);
        }

        /// <summary>
        /// With exactly one id selected, returns that option's value, or null if the id matches
        /// neither option; with zero or both selected, returns an empty wrapper whose IsSet is
        /// false.
        /// </summary>
        public FilterValueWrapper GetValue(IReadOnlyCollection<Guid> selectedGuids)
        {
            if (selectedGuids.Count == 1)
            {
                return options.FirstOrDefault(o => o.Id == selectedGuids.First())?.Value;
            }

            return new FilterValueWrapper();
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }
        /// <summary>
        /// Only validates the type; unlike SelectionFilter, it sets no selected ids.
        /// </summary>
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value));
            }
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            var config = new ListSelectionFilterConfiguration();
            foreach (var option in options)
            {
                config.Items.Add(option.Id, option.Description);
            }
            return config;
        }
    }
}
