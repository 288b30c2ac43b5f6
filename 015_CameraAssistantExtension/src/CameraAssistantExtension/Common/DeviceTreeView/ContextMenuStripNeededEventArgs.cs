using System;
using System.Windows.Forms;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Asks the owner of the tree for a context menu for the node that was right-clicked; the
    /// owner sets ContextMenuStrip, or leaves it null for no menu.
    /// </summary>
    internal class ContextMenuStripNeededEventArgs : EventArgs
    {
        public ContextMenuStripNeededEventArgs(TreeNode node)
        {
            Node = node;
        }

        public TreeNode Node { get; }

        public ContextMenuStrip ContextMenuStrip { get; set; }
    }
}
