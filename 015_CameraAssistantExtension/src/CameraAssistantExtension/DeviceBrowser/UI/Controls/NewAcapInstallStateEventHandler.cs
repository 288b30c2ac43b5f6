/*
 * Handler signature for events that carry a new application install state.
 */
namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    internal delegate void NewAcapInstallStateEventHandler(object sender, NewAcapInstallStateEventArgs args);
}
