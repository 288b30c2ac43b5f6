/*
 * Tree node for the audio admin tree that holds a site, a zone or just a caption with a node type,
 * and each constructor sets the caption and icon for its case.
 */
using System.Windows.Forms;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioTreeView
{
    internal class AudioEdgeTreeNode : TreeNode
    {
        public AudioEdgeTreeNode(string name, NodeType type = NodeType.Root, string imageKey = "folder")
        {
            Text = name;
            Type = type;
            SetNodeImage(imageKey);
        }

        public AudioEdgeTreeNode(AudioSiteItem site)
        {
            Text = $"{site.Name} ({site.LeaderIp})";
            Site = site;
            Type = NodeType.Site;
            SetNodeImage("folder");
        }

        public AudioEdgeTreeNode(Zone zone)
        {
            Text = zone.Name;
            Zone = zone;
            // Standalone zones show the device icon. Type is not set here, so it keeps the enum's
            // default value.
            SetNodeImage(zone.IsStandalone ? "device" : "zone");
        }

        public AudioSiteItem Site { get; set; }

        public Zone Zone { get; set; }

        public NodeType Type { get; set; }

        private void SetNodeImage(string imageKey)
        {
            ImageKey = imageKey;
            // Selection shows the same icon as the unselected node.
            SelectedImageKey = ImageKey;
        }
    }
}
