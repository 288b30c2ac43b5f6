using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// The part of the image an object must pass through: "left,top,right,bottom", each 0 to 1
    /// from the image's top left corner, e.g. "0,0,0.5,1" for the left half.
    /// </summary>
    public class RegionFilter : CustomSearchFilter
    {
        public RegionFilter()
        {
            AllowMultipleValues = true;
            UseInlineEdit = true;
        }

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
                throw new ArgumentException("Does not match expected type: " + typeof(StringFilterValue).Name, nameof(value));
            }
            ((StringFilterValue)value).Text = string.Empty;
        }

        [System.ComponentModel.Localizable(false)]
        public override FilterConfigurationBase GetFilterConfiguration() =>
            new TextBoxFilterConfiguration { Watermark = "left,top,right,bottom (0-1)" };
    }
}
