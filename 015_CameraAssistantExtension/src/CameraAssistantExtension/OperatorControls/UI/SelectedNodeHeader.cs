/*
 * Header strip showing the selected tree node's text and an icon, with a marquee bar the owner
 * starts and stops as a busy indicator.
 */
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Common.DeviceTreeView;

namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Represents a header for the SelectedDeviceFeaturesPage showing the selected node.
    /// </summary>
    internal partial class SelectedNodeHeader : UserControl
    {
        /// <summary>
        /// Shows the generic header text and icon until SetNode is called.
        /// </summary>
        public SelectedNodeHeader()
        {
            InitializeComponent();

            marqueeBar.BackColor = DraraDex.Grey3;
            marqueeBar.ForeColor = DraraDex.Blue4;
            BackColor = DraraDex.Grey3;
            headerNameTable.BackColor = DraraDex.Grey3;
            headerText.Text = Properties.Resources.OpCtrlsHeader;
            icon.Image = Properties.Resources.CameraFeaturesDark_16x16;
        }

        /// <summary>
        /// Shows the table again after ResetUi hid it. A DeviceTreeNode gets the camera icon and
        /// any other node gets the folder icon. The node must be non-null.
        /// </summary>
        public void SetNode(BaseTreeNode node)
        {
            headerNameTable.Show();
            headerText.Text = node.Text;
            if (node is DeviceTreeNode)
            {
                icon.Image = Properties.Resources.Camera_16x16;
            }
            else
            {
                icon.Image = Properties.Resources.Folder_Grey_16x16;
            }
        }

        public void ResetUi()
        {
            headerNameTable.Hide();
        }

        public void Start()
        {
            marqueeBar.Start();
        }

        public void Stop()
        {
            marqueeBar.Stop(false);
        }
    }
}
