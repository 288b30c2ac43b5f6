/*
 * Defines a free-text search filter and a two-choice variant. The text filter creates
 * StringFilterValue instances reset to DefaultValue and shows a watermarked text box. The
 * two-choice filter shows a list of two labelled options keyed by fixed Guids and maps the
 * selected Guid back to that option's LpvFilterValue. Each filter's CreateValue and ResetValue
 * must use the same value type, since ResetValue throws on any other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvSearchFilter : SearchFilter
    {
        public string DefaultValue { get; set; } = string.Empty;

        public LpvSearchFilter()
        {

            // One value per filter, edited inline.
            this.AllowMultipleValues = false;
            this.UseInlineEdit = true;
        }

        public SearchFilterType FilterType { get; set; }

        public string Watermark { get; set; }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new StringFilterValue();

            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is StringFilterValue))
            {
                // Any other value type is rejected, so a subclass that creates another value type
                // must also override this method.
                throw new ArgumentException($"Does not match expected type: {typeof(StringFilterValue).Name}", nameof(value));
            }
            ((StringFilterValue)value).Text = DefaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new TextBoxFilterConfiguration
            {
                Watermark = Watermark
            };
        }
    }

    public class LpvTwoChoicesFilter : LpvSearchFilter
    {
        private Dictionary<Guid, KeyValuePair<string, LpvFilterValue>> options = new Dictionary<Guid, KeyValuePair<string, LpvFilterValue>>();

        /// <summary>
        /// These fixed ids are the list item keys in GetFilterConfiguration, and GetValue expects
        /// the selected Guids to be among them.
        /// </summary>
        private Guid idA = new Guid("233F0D98-734A-4B13-9126-4BAFE7B5D03A");
        private Guid idB = new Guid("AA598381-3093-424C-B2DA-85E09AEFC33F");

        public LpvTwoChoicesFilter(KeyValuePair<string, LpvFilterValue> optionA, KeyValuePair<string, LpvFilterValue> optionB)
        {
            options.Add(idA, optionA);
            options.Add(idB, optionB);
        }

        /// <summary>
        /// One selected id returns that option's value. None or both give an empty value whose
        /// IsSet is false. An id that is not one of the two throws KeyNotFoundException.
        /// </summary>
        public LpvFilterValue GetValue(IReadOnlyCollection<Guid> selectedGuids)
        {
            if (selectedGuids.Count == 1)
            {
                return options[selectedGuids.First()].Value;
            }
            else
            {
                return new LpvFilterValue();
            }
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }
        /// <summary>
        /// Only the value type is checked here; no option is selected by default.
        /// </summary>
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue))
            {
                throw new ArgumentException($"Does not match expected type: {typeof(SelectionFilterValue).Name}", nameof(value));
            }
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            var config = new ListSelectionFilterConfiguration();
            foreach (var option in options)
            {
                // Each list item uses the option's Guid as its key and the label from the option
                // pair as its text.
                config.Items.Add(option.Key, option.Value.Key);
            }
            return config;
        }

    }
}
