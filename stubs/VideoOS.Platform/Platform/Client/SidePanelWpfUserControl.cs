// Stand-in for the VMS SDK (VideoOS.*): the base of a side panel's WPF control. See the README.
using System.Windows.Controls;

namespace VideoOS.Platform.Client
{
    public class SidePanelWpfUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
