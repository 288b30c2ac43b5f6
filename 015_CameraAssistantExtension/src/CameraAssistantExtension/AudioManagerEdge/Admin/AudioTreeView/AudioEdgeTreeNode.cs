/*
 * Builds WinForms tree nodes for the audio admin tree. Each constructor takes either a plain label
 * or one site, zone or device object. It sets the shown text and the node's NodeType, and picks a
 * key from the tree's image list.
 */
using CameraAssistantExtension.AudioManagerEdge.Admin.Store.JsonSerialization;
using System;
using System.Windows.Forms;

namespace CameraAssistantExtension.AudioManagerEdge.Admin.AudioTreeView
{
    internal class AudioEdgeTreeNode:TreeNode
    {
        /// <summary>
        /// With no extra arguments the node is a Root shown with the folder image, and no site,
        /// zone or device is attached.
        /// </summary>
        public AudioEdgeTreeNode(string name,NodeType type = NodeType.Root, string imageKey = "folder")
        {
            Text = name;
            Type = type;

            SetNodeImage(imageKey);
        }

        public AudioEdgeTreeNode(AudioSite site)
        {
            // The label puts the leader address in brackets after the site name.
            Text = site.Name + " (" + site.LeaderAddress + ")";
            Site = site;
            Type = NodeType.Site;

            SetNodeImage("folder");
        }

        public AudioEdgeTreeNode(AudioZone zone)
        {
            Text = zone.Name;
            Zone = zone;
            // The type is read from the zone itself, so this one constructor serves every kind of
            // zone, while site and device nodes fix their type.
            Type = zone.NodeType;

            SetNodeImage("zone");
        }

        public AudioEdgeTreeNode(AudioDevice device)
        {
            Text = device.Name;
            Device = device;
            Type = NodeType.Device;

            SetNodeImage("device");
        }

        // Represents the Site object of the tree node.
        public AudioSite Site { get; set; }

        // Represents the Zone object of the tree node.
        public AudioZone Zone { get; set; }

        // Represents the Device object of the tree node.
        public AudioDevice Device { get; set; }

        public NodeType Type { get; set; }

        private void SetNodeImage(string imageKey)
        {
            ImageKey = imageKey;
            // Using the same key for the selected state keeps the icon unchanged when the node is
            // selected.
            SelectedImageKey = ImageKey;
        }
    }
}
