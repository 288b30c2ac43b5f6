// Stand-in for the VMS SDK (VideoOS.*): a number filter value. See the README.
namespace VideoOS.Platform.Search.FilterValues
{
    public class DoubleFilterValue : FilterValueBase
    {
        private double value;

        public double Value
        {
            get => value;
            set
            {
                this.value = value;
                OnChanged();
            }
        }
    }
}
