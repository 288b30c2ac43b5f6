/*
 * Device tree node for a folder: it shows a fixed icon, shows the folder name with a loading
 * marker while loading and collapsed, and keeps a placeholder child while the folder's contents
 * are not loaded. Changing Folder or IsLoading refreshes the icon and the placeholder.
 */
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    internal class FolderTreeNode : BaseTreeNode
    {
        private readonly TreeNodeImages image;
        private Folder folder;

        private bool isLoading;

        private BaseTreeNode loadingNode;

        public FolderTreeNode(Folder folder, RootNodeConfiguration configuration,
            TreeNodeImages image = TreeNodeImages.FolderKey)
        {
            // The Folder setter already refreshes icon and placeholder; the calls below run again
            // once Configuration and the image field are set.
            Folder = folder;
            Configuration = configuration;
            this.image = image;
            UpdateIcon();
            UpdateLoadingNode();
        }

        public Folder Folder
        {
            get => folder;
            set
            {
                folder = value;
                UpdateIcon();
                UpdateLoadingNode();
            }
        }

        public RootNodeConfiguration Configuration { get; }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                UpdateIcon();
                UpdateLoadingNode();
            }
        }

        protected override int GetImageIndex()
        {
            return (int) image;
        }

        protected override string GetText()
        {
            // Example: a collapsed folder "Cameras" with IsLoading true shows "Cameras (" plus the
            // loading text plus ")"; once expanded, the marker is dropped.
            if (!IsExpanded && isLoading)
                return folder.Name + " (" + Resources.TreeNodeLoading + ")";

            return folder.Name;
        }

        protected override string GetToolTipText()
        {
            return null;
        }

        private void UpdateLoadingNode()
        {
            // The placeholder exists only while the folder is not loaded; it gives an unloaded
            // folder a child, which WinForms needs to draw an expand glyph, and it is removed once
            // loading completes.
            if (folder.IsLoaded && loadingNode != null)
            {
                Nodes.Remove(loadingNode);
                loadingNode = null;
            }
            else if (!folder.IsLoaded && loadingNode == null)
            {
                loadingNode = new TextTreeNode(Resources.TreeNodeLoading, TreeNodeImages.LoadingKey);
                Nodes.Add(loadingNode);
            }
        }
    }
}
