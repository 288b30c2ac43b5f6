using System.Windows.Forms;
using Telvonex.OptimizerCommon.Properties;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Base of the product's dialogs and windows: they carry the product icon.
    /// </summary>
    public class OptimizerForm : Form
    {
        public OptimizerForm()
        {
            Icon = Resources.Optimizer;
        }
    }
}
