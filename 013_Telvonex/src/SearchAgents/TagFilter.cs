/*
 * TagFilter is a multi-value, inline-editable selection filter whose configuration carries its
 * options, watermark and drop-down setting. FilterValueWrapper holds what a selected option
 * searches for: either one string for every source kind or a separate string per DataSourceType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class TagFilter : CustomSearchFilter
    {
        private readonly List<FilterOption> options;

        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();

        public TagFilter(List<FilterOption> options)
        {
            AllowMultipleValues = true;
            this.options = options;
            UseInlineEdit = true;
        }

        public string Watermark { get; set; }

        public bool DropDownButtonEnabled { get; set; }

        /// <summary>
        /// Values follow option order, and unknown ids are skipped.
        /// </summary>
        public List<FilterValueWrapper> GetValues(IReadOnlyCollection<Guid> selectedGuids) => 
            (from o in options where selectedGuids.Contains(o.Id) select o.Value).ToList();

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            this.ResetValue(value);
            return value;
        }

        /// <summary>
        /// Throws ArgumentException for null or any other value type; otherwise selects the
        /// DefaultSelection ids.
        /// </summary>
        public override void ResetValue(FilterValueBase value) =>
            (value as SelectionFilterValue
                ?? throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value))).SetSelectedIds(
                DefaultSelection.Select(s => s.Id));

        public override FilterConfigurationBase GetFilterConfiguration() =>
            new TagFilterConfiguration(options) { Watermark = this.Watermark, DropDownButtonEnabled = this.DropDownButtonEnabled };
    }

    public class FilterValueWrapper
    {
        private string searchValue;

        private Dictionary<DataSourceType, string> searchValues = new Dictionary<DataSourceType, string>();

        /// <summary>
        /// The map is kept by reference, not copied.
        /// </summary>
        public FilterValueWrapper(Dictionary<DataSourceType, string> searchValues)
        {
            this.searchValues = searchValues;
        }

        public FilterValueWrapper(string searchValue)
        {
            this.searchValue = searchValue;
        }

        public FilterValueWrapper()
        {
        }

        public bool IsSet => !string.IsNullOrEmpty(searchValue) || searchValues.Any();

        /// <summary>
        /// A non-empty single string is returned for any key. Otherwise the key must be in the map,
        /// or KeyNotFoundException is thrown, as it is for a wrapper built with no arguments.
        /// </summary>
        public string GetValue(DataSourceType key)
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }

            return searchValues[key];
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }

            // Example: a map of Lpr to "ABC" and Cammra to "XYZ" renders as "ABC/XYZ", in the
            // dictionary's enumeration order.
            return string.Join("/", searchValues.Values);
        }
    }
}
