// Stand-in for the VMS SDK (VideoOS.*): the base of a WPF control that edits the value of a filter. See the README.
using System.Windows.Controls;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    public class SearchFilterEditControl : UserControl
    {
        /// <summary>The value edited (set by the Smart Client before Init).</summary>
        public FilterValueBase FilterValue { get; set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
