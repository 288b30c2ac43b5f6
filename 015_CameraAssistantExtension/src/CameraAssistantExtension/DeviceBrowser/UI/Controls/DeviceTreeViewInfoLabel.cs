/*
 * Fills a 48-pixel row with either a loader image or a centered hint text. Both children are
 * docked to Fill and only one is visible at a time. ShowInfoText sets the text and switches to it.
 * The loader image is set only in ApplyTheme, so the loader stays blank until a theme is applied.
 */
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Row of the device list that shows either the loader while devices load or a hint text
    /// (no devices, too many devices).
    /// </summary>
    internal class DeviceTreeViewInfoLabel : UserControl, ISupportTheme
    {
        private readonly PictureBox progress = new PictureBox();
        private readonly Label label = new Label();
        private bool showProgress;

        public DeviceTreeViewInfoLabel(bool showProgress)
        {
            Dock = DockStyle.Top;
            Height = 48;
            Margin = new Padding(0);
            progress.Dock = DockStyle.Fill;
            progress.SizeMode = PictureBoxSizeMode.CenterImage;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(progress);
            Controls.Add(label);
            ShowProgress = showProgress;
        }

        /// <summary>
        /// Both children swap together, so exactly one is visible and the hidden one never paints
        /// over the other.
        /// </summary>
        public bool ShowProgress
        {
            get => showProgress;
            set
            {
                showProgress = value;
                progress.Visible = value;
                label.Visible = !value;
            }
        }

        public string InfoText => label.Text;

        public void ShowInfoText(string text)
        {
            label.Text = text;
            // Without this, text set while the loader shows would stay hidden behind it.
            ShowProgress = false;
        }

        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BackColor;
            label.ForeColor = theme.ForeColor;
            progress.Image = theme.ThemeHint == ThemeHint.Dark ? Resources.LoaderDarkTheme : Resources.Loader;
        }
    }
}
