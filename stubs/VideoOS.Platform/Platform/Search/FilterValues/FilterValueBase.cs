// Stand-in for the VMS SDK (VideoOS.*): the base of a filter value; raises Changed when it changes. See the README.
using System;

namespace VideoOS.Platform.Search.FilterValues
{
    public abstract class FilterValueBase
    {
        public event EventHandler Changed;

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
