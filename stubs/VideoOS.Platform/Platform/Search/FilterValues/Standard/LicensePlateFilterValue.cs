// Stand-in for the VMS SDK (VideoOS.*): the value of the Smart Client's own license plate filter. See the README.
namespace VideoOS.Platform.Search.FilterValues.Standard
{
    public class LicensePlateFilterValue : FilterValueBase
    {
        private string licensePlate = string.Empty;

        public string LicensePlate
        {
            get => licensePlate;
            set
            {
                licensePlate = value;
                OnChanged();
            }
        }
    }
}
