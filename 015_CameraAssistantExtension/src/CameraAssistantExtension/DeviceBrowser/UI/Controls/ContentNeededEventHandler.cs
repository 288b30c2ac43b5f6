/*
 * Callback that returns a control for the given sender and context object.
 */
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    public delegate Control ContentNeededEventHandler(object sender, object context);
}
