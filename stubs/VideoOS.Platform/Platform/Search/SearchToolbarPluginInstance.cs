// Stand-in for the VMS SDK (VideoOS.*): one search toolbar button, activated on the selected results. See the README.
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Search
{
    public abstract class SearchToolbarPluginInstance
    {
        public string Title { get; set; }
        public string Tooltip { get; set; }
        public Icon Icon { get; set; }

        public abstract void Init();

        public virtual void Close()
        {
        }

        public abstract ActivateResult Activate(IEnumerable<SearchResultData> searchResults);
    }
}
