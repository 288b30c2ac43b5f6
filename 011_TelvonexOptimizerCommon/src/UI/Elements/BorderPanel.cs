using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A thin panel drawn in its BackColor, used as a border line between parts of a control.
    /// </summary>
    public class BorderPanel : Panel
    {
        public BorderPanel()
        {
            DoubleBuffered = true;
            Margin = new Padding(0);
        }
    }
}
