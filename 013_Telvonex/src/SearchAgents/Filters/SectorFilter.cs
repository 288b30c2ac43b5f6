using System;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A sector of a circular scale (e.g. the hours of a day): from Low to High, going past the end
    /// of the scale when Low is above High (22 to 6 is the night). Edited by the sector filter
    /// control.
    /// </summary>
    public class SectorFilter : CustomSearchFilter
    {
        private readonly double defaultFrom;
        private readonly double defaultTo;
        private readonly double minValue;
        private readonly double maxValue;
        private readonly double stepSize;

        public SectorFilter(double defaultFrom, double defaultTo, double minValue, double maxValue, double stepSize)
        {
            this.defaultFrom = defaultFrom;
            this.defaultTo = defaultTo;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.stepSize = stepSize;
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new DoubleRangeFilterValue();
            ResetValue(value);
            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            var range = value as DoubleRangeFilterValue ?? throw new ArgumentException("Does not match expected type: " + typeof(DoubleRangeFilterValue).Name, nameof(value));
            range.Low = defaultFrom;
            range.High = defaultTo;
        }

        public override FilterConfigurationBase GetFilterConfiguration() =>
            new SectorFilterConfiguration { MinValue = minValue, MaxValue = maxValue, StepSize = stepSize };
    }
}
