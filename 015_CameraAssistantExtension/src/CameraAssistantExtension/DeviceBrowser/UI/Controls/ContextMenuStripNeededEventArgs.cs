namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Handle for when context menu strip is ready to be setup for device
    /// </summary>
    /// <param name="sender">control requesting new context menu strip</param>
    /// <param name="args">arguments related to this event</param>
    internal delegate void ContextMenuStripNeededEventHandler(object sender, ContextMenuStripNeededEventArgs args);
}
