// Stand-in for the VMS SDK (VideoOS.*): the base of a node's WinForms control in the Management Client. See the README.
using System.Windows.Forms;

namespace VideoOS.Platform.Admin
{
    public class ItemNodeUserControl : UserControl
    {
    }
}
