using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Header row over the devices of one folder in the filtered device list: the folder path and
    /// how many devices matched in it.
    /// </summary>
    internal class DeviceTreeGroupHeader : Label
    {
        private int count;

        public DeviceTreeGroupHeader(string groupName, Theme theme)
        {
            GroupName = groupName;
            Dock = DockStyle.Top;
            Height = 24;
            Margin = new Padding(0);
            Padding = new Padding(6, 0, 0, 0);
            TextAlign = ContentAlignment.MiddleLeft;
            Font = new Font(Font, FontStyle.Bold);
            BackColor = theme.BackColor;
            ForeColor = theme.ForeColor;
            UpdateText();
        }

        public string GroupName { get; }

        public int Count
        {
            get => count;
            set
            {
                count = value;
                UpdateText();
            }
        }

        private void UpdateText()
        {
            Text = (string.IsNullOrEmpty(GroupName) ? string.Empty : GroupName + " ") + "(" + count + ")";
        }
    }
}
