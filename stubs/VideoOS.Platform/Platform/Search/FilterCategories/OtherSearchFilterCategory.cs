// Stand-in for the VMS SDK (VideoOS.*): a group of a plug-in's own filters, shown under its name and icon. See the README.
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Search.FilterCategories
{
    public class OtherSearchFilterCategory : SearchFilterCategory
    {
        public OtherSearchFilterCategory(string name, Icon icon, IEnumerable<SearchFilter> searchFilters)
            : base(name, searchFilters)
        {
            Icon = icon;
        }

        public Icon Icon { get; }
    }
}
