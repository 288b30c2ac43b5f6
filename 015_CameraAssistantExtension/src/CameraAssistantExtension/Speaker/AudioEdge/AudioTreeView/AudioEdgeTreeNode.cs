using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
using System.ComponentModel;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioTreeView
{
    /// <summary>
    /// A TreeNode for the AudioEdge TreeView, with additional properties and functions for AudioEdge usage
    /// </summary>
    internal class AudioEdgeTreeNode : TreeNode
    {
        /// <summary>
        /// Instantiates an empty node
        /// </summary>
        /// <param name="name">The name of the node displayed in the tree view</param>
        /// <param name="type">The NodeType of the node, if different from the default Root</param>
        /// <param name="imageKey">The name of the image to show on the node, if different from the default folder</param>
        public AudioEdgeTreeNode(string name, NodeType type = NodeType.Root, string imageKey = null)
        {
            Text = name;
            // The Type setter chooses an image and, for Device, zone and Site types, reads Zone or
            // Site. Neither is set here, so only the other types suit this constructor.
            Type = type;

            // This runs after Type is assigned, so an explicit key replaces the image the setter
            // chose.
            if (!string.IsNullOrEmpty(imageKey))
                SetNodeImage(imageKey);
        }

        /// <summary>
        /// Instantiates a node with a reference to an AudioSite
        /// </summary>
        /// <param name="site">The AudioSite that should be referenced from the node</param>
        [Localizable(false)]
        public AudioEdgeTreeNode(AudioSiteItem site)
        {
            // Site must be assigned before Type, because the Site branch of the setter reads
            // Site.Available.
            Site = site;
            Type = NodeType.Site;

            // Version is read only for available sites and must be non-null for them. Example:
            // "Main (<leader IP> - v3.8)", or "Main (<leader IP>) - " plus the unavailable text.
            Text = site.Name + (site.Available
                ? " (" + site.LeaderIp + " - v" + site.Version.Major + "." + site.Version.Minor + ")"
                : " (" + site.LeaderIp + ") - " + Resources.AudioEdgeNodeUnavailable);
        }

        /// <summary>
        /// Instantiates a node with a reference to an AudioEdgeZone
        /// </summary>
        /// <param name="zone">The zone that should be referenced from the node</param>
        public AudioEdgeTreeNode(AudioEdgeZone zone)
        {
            // Type is left unset here. Callers must set Type after Text and Zone, since the Device
            // and zone branches read Zone and append a suffix to Text.
            Text = zone.Name;
            Zone = zone;
        }

        /// <summary>
        /// Reference to the AudioSite represented by the AudioEdgeTreeNode
        /// </summary>
        public AudioSiteItem Site { get; set; }

        /// <summary>
        /// An AudioEdgeZone configuration, representing the zone object the node represents
        /// </summary>
        public AudioEdgeZone Zone { get; set; }

        private NodeType type;

        /// <summary>
        /// Describes the type of node, sets the appropriate image and updates configurable parameters
        /// </summary>
        [Localizable(false)]
        public NodeType Type
        {
            get => type;
            set
            {
                type = value;
                // The suffixes are appended, never replaced, so assigning Type again to a Device
                // or zone node repeats its suffix.
                switch (type)
                {
                    case NodeType.Device:
                        if (Zone.IsSelfPaging)
                        {
                            Text += " (" + Resources.AudioEdgeSelfPagingSuffixText + ")";
                            ToolTipText = Resources.AudioEdgeSelfPagingSpeakerToolTip;
                        }
                        SetNodeImage("device");
                        break;
                    case NodeType.PagingZone:
                    case NodeType.PhysicalZone:
                        IAudioEdgeZoneService audioEdgeZoneService = new AudioEdgeZoneService();
                        // A zone shows as paging only when it has a paging source and is
                        // available. Otherwise it gets the paging-off suffix and the error image.
                        if (audioEdgeZoneService.HasPagingSource(Zone) && audioEdgeZoneService.IsAvailable(Zone))
                            SetNodeImage("devices");
                        else
                        {
                            Text += " (" + Resources.AudioEdgePagingOffSuffixText + ")";
                            SetNodeImage("devicesError");
                        }
                        break;
                    case NodeType.PagingZones:
                        SetNodeImage("pagingZone");
                        break;
                    case NodeType.PhysicalZones:
                        SetNodeImage("physicalZone");
                        break;
                    case NodeType.UnassignedDevices:
                        SetNodeImage("devices");
                        break;
                    case NodeType.Site:
                        SetNodeImage(Site.Available ? "site" : "siteUnavailable");
                        break;
                    default:
                        SetNodeImage("folder");
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the ImageKey and SelectedImageKey of a node
        /// </summary>
        public void SetNodeImage(string imageKey)
        {
            ImageKey = imageKey;
            // The selected image matches the normal one, so the icon stays the same when the node
            // is selected.
            SelectedImageKey = ImageKey;
        }
    }
}
