// Stand-in for the VMS SDK (VideoOS.*): a text filter value. See the README.
namespace VideoOS.Platform.Search.FilterValues
{
    public class StringFilterValue : FilterValueBase
    {
        private string text = string.Empty;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnChanged();
            }
        }
    }
}
