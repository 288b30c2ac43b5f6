using System.Globalization;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    /// <summary>
    /// Holds when an item of the name has a number between Low and High (both included).
    /// </summary>
    public class NumericCondition : ICondition
    {
        public NumericCondition(string name, double low, double high)
        {
            Name = name;
            Low = low;
            High = high;
        }

        public string Name { get; }

        public double Low { get; }

        public double High { get; }

        public bool MatchAny(SimpleItemList itemHolder)
        {
            return itemHolder != null && itemHolder.Items.Any(item => item.Name == Name &&
                double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) &&
                value >= Low && value <= High);
        }
    }
}
