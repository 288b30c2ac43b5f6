/*
 * A search filter holding a low and a high number. New and reset values take the default pair, and
 * the bounds and step reach the editor through the filter configuration.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A range within the bounds, in steps; a new value holds the default range.
    /// </summary>
    public class NumericRangeFilter : CustomSearchFilter
    {
        private readonly double defaultLow;
        private readonly double defaultHigh;
        /// <summary>
        /// These are protected so that subclasses such as SectorFilter can build their own
        /// configuration from the same bounds and step.
        /// </summary>
        protected readonly double minValue;
        protected readonly double maxValue;
        protected readonly double stepSize;

        /// <summary>
        /// The defaults are stored as given, without ordering them. SectorFilter relies on this,
        /// because it reads Low above High as a range that wraps past the end of the scale.
        /// </summary>
        public NumericRangeFilter(double defaultLow, double defaultHigh, double minValue, double maxValue, double stepSize)
        {
            this.defaultLow = defaultLow;
            this.defaultHigh = defaultHigh;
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
            range.Low = defaultLow;
            range.High = defaultHigh;
        }

        public override FilterConfigurationBase GetFilterConfiguration() =>
            new DoubleRangeFilterConfiguration { MinValue = minValue, MaxValue = maxValue, StepSize = stepSize };
    }
}
