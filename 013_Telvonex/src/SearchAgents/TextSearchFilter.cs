/*
 * Single-value text box filter with inline editing; new and reset values take DefaultValue, which
 * is empty unless set.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class TextSearchFilter : CustomSearchFilter
    {
        public string DefaultValue { get; set; } = string.Empty;

        public TextSearchFilter()
        {
            AllowMultipleValues = false;
            UseInlineEdit = true;
        }

        public string Watermark { get; set; }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new StringFilterValue();
            ResetValue(value);
            return value;
        }
        /// <summary>
        /// Throws ArgumentException for null or non-StringFilterValue input; otherwise overwrites
        /// any typed text with DefaultValue.
        /// </summary>
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is StringFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(StringFilterValue).Name, nameof(value));
            }
            ((StringFilterValue)value).Text = DefaultValue;
        }

        /// <summary>
        /// The watermark is copied when the configuration is created, so a later change applies
        /// only to configurations built afterwards.
        /// </summary>
        public override FilterConfigurationBase GetFilterConfiguration() =>
            new TextBoxFilterConfiguration { Watermark = this.Watermark };
    }
}
