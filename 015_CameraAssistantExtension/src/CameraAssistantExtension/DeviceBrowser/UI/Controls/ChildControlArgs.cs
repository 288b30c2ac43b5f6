using VideoOS.Platform;
using Telvonex.OptimizerCommon;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Handler for events raised by a child control.
    /// </summary>
    delegate void ChildControlHandler(object sender, ChildControlArgs e);
}
