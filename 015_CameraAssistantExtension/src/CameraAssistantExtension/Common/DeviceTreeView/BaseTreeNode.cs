using System.Windows.Forms;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Tree node of the device tree. Subclasses give the image, text and tool tip; UpdateIcon
    /// applies them to the node whenever their state changes.
    /// </summary>
    internal abstract class BaseTreeNode : TreeNode
    {
        protected abstract int GetImageIndex();

        protected abstract string GetText();

        protected abstract string GetToolTipText();

        protected void UpdateIcon()
        {
            ImageIndex = GetImageIndex();
            SelectedImageIndex = ImageIndex;
            Text = GetText();
            ToolTipText = GetToolTipText();
        }
    }
}
