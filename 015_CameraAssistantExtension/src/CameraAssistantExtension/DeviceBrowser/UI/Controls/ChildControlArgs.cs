/*
 * Event data that carries a Windows Forms control, paired with a delegate for handling such
 * events.
 */
using VideoOS.Platform;
using Telvonex.OptimizerCommon;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// The child control an event is about.
    /// </summary>
    internal class ChildControlArgs : System.EventArgs
    {
        public ChildControlArgs(System.Windows.Forms.Control control)
        {
            Control = control;
        }

        public System.Windows.Forms.Control Control { get; }
    }

    /// <summary>
    /// The handler signature for events that pass ChildControlArgs.
    /// </summary>
    delegate void ChildControlHandler(object sender, ChildControlArgs e);
}
