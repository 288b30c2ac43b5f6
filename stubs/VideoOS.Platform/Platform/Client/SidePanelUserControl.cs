// Stand-in for the VMS SDK (VideoOS.*): the base of a side panel's WinForms control. See the README.
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public class SidePanelUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
