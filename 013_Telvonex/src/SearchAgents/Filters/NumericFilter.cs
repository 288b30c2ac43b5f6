/*
 * A search filter holding one number. A new value is a double value set to the default, and the
 * bounds and step reach the editor through the filter configuration.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// One number within the bounds, in steps; a new value holds the default.
    /// </summary>
    public class NumericFilter : CustomSearchFilter
    {
        private readonly double defaultValue;
        private readonly double minValue;
        private readonly double maxValue;
        private readonly double stepSize;

        public NumericFilter(double defaultValue, double minValue, double maxValue, double stepSize)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.stepSize = stepSize;
        }

        public override FilterValueBase CreateValue()
        {
            // CreateValue relies on ResetValue for the default, so a new value and a reset value
            // start from the same number.
            FilterValueBase value = new DoubleFilterValue();
            ResetValue(value);
            return value;
        }

        /// <summary>
        /// A value of any other type throws ArgumentException instead of being ignored, so callers
        /// must pass what CreateValue made.
        /// </summary>
        public override void ResetValue(FilterValueBase value)
        {
            (value as DoubleFilterValue ?? throw new ArgumentException("Does not match expected type: " + typeof(DoubleFilterValue).Name, nameof(value))).Value = defaultValue;
        }

        public override FilterConfigurationBase GetFilterConfiguration() =>
            new DoubleFilterConfiguration { MinValue = minValue, MaxValue = maxValue, StepSize = stepSize };
    }
}
