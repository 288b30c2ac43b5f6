using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Table layout panel painted through a back buffer, so rows moved while filtering do not flicker.
    /// </summary>
    internal class DoubleBufferedTableLayoutPanel : TableLayoutPanel
    {
        public DoubleBufferedTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
