using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A sector of a circular scale (e.g. the hours of a day): from Low to High, going past the end
    /// of the scale when Low is above High (22 to 6 is the night). Edited by the sector filter
    /// control.
    /// </summary>
    public class SectorFilter : NumericRangeFilter
    {
        public SectorFilter(double defaultFrom, double defaultTo, double minValue, double maxValue, double stepSize)
            : base(defaultFrom, defaultTo, minValue, maxValue, stepSize)
        {
        }

        public override FilterConfigurationBase GetFilterConfiguration() =>
            new SectorFilterConfiguration { MinValue = minValue, MaxValue = maxValue, StepSize = stepSize };
    }
}
