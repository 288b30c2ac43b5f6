using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Represents the page shown in the node-page when no node has been selected.
    /// Contains general information.
    /// </summary>
    public partial class WelcomePage : UserControl
    {
        /// <summary>
        /// Text and layout come from resources; only the label colours are set here.
        /// </summary>
        public WelcomePage()
        {
            InitializeComponent();
            // Colors
            label2.ForeColor = DraraDex.Grey7;
            label3.ForeColor = DraraDex.Grey7;
        }
    }
}
