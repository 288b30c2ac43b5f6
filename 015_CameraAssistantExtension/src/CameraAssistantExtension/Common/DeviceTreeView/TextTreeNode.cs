namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Plain node showing a text and an image, such as the loading entry of a folder.
    /// </summary>
    internal class TextTreeNode : BaseTreeNode
    {
        private readonly string text;
        private readonly TreeNodeImages image;

        public TextTreeNode(string text, TreeNodeImages image)
        {
            this.text = text;
            this.image = image;
            UpdateIcon();
        }

        protected override int GetImageIndex()
        {
            return (int)image;
        }

        protected override string GetText()
        {
            return text;
        }

        protected override string GetToolTipText()
        {
            return null;
        }
    }
}
