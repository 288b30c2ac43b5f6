// Stand-in for the VMS SDK (VideoOS.*): a range (low to high) filter value. See the README.
namespace VideoOS.Platform.Search.FilterValues
{
    public class DoubleRangeFilterValue : FilterValueBase
    {
        private double low, high;

        public double Low
        {
            get => low;
            set
            {
                low = value;
                OnChanged();
            }
        }

        public double High
        {
            get => high;
            set
            {
                high = value;
                OnChanged();
            }
        }
    }
}
