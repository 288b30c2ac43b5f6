// Stand-in for the VMS SDK (VideoOS.*): the options (by id) chosen in a list filter. See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Search.FilterValues
{
    public class SelectionFilterValue : FilterValueBase
    {
        private List<Guid> selectedIds = new List<Guid>();

        public IReadOnlyCollection<Guid> SelectedIds => selectedIds;

        public void SetSelectedIds(IEnumerable<Guid> ids)
        {
            selectedIds = ids.Distinct().ToList();
            OnChanged();
        }
    }
}
