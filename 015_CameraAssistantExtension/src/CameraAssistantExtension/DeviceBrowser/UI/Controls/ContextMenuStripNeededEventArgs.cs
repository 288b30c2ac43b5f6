using System;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Asks for the context menu of a device row; the handler sets ContextMenuStrip, or leaves it
    /// null for no menu.
    /// </summary>
    internal class ContextMenuStripNeededEventArgs : EventArgs
    {
        public ContextMenuStripNeededEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        public ContextMenuStrip ContextMenuStrip { get; set; }
    }

    /// <summary>
    /// Handle for when context menu strip is ready to be setup for device
    /// </summary>
    /// <param name="sender">control requesting new context menu strip</param>
    /// <param name="args">arguments related to this event</param>
    internal delegate void ContextMenuStripNeededEventHandler(object sender, ContextMenuStripNeededEventArgs args);
}
