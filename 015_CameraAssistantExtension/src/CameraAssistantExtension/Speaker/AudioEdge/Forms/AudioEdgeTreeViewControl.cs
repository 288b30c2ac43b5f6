/*
 * Shows audio sites as a tree of their paging zones, physical zones and standalone speakers, and
 * keeps a stored zone list in step with the sites the site service returns. LoadTreeViewAsync
 * fetches sites for a device list into the sites field. UpdateTreeViewNodes then pushes every zone
 * to the configuration store and rebuilds the tree, or shows a not-found message when no site came
 * back. The AfterSelect handler records the last selected node, and PopulateTreeView uses that
 * record to pick a matching node after each rebuild. ResetTreeView swaps the tree for a loading
 * message until the next update puts it back.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi;
using CameraAssistantExtension.Speaker.AudioEdge.AudioTreeView;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    internal partial class AudioEdgeTreeViewControl : UserControl
    {
        public AudioEdgeTreeViewControl()
        {
            // Turned on before InitializeComponent so that the owner-drawn node painting below is
            // buffered and does not flicker on repaint.
            DoubleBuffered = true;
            InitializeComponent();
        }

        /// <summary>
        /// Raised on every selection with the tree's own sender and arguments, after the node has
        /// been recorded in lastSelectedAudioEdgeTreeNode.
        /// </summary>
        public event TreeViewEventHandler OnNodeSelected;

        [System.ComponentModel.Localizable(false)]
        readonly string rootImageKey = "root";
        /// <summary>
        /// Holds a node object from an earlier build of the tree, so after a rebuild it can only be
        /// matched, by Site Id, Zone Id or text, never reselected directly.
        /// </summary>
        private AudioEdgeTreeNode lastSelectedAudioEdgeTreeNode = null;
        /// <summary>
        /// Starts empty, so calling UpdateTreeViewNodes before any load shows the sites-not-found
        /// message instead of a tree.
        /// </summary>
        private List<AudioSiteItem> sites = new List<AudioSiteItem>();

        [System.ComponentModel.Localizable(false)]
        public static ImageList ImageList
        {
            get
            {
                // Built once on first access and then shared by every instance of the control; the
                // "root" key must match rootImageKey, which the root node is created with.
                if (imageList == null)
                {
                    imageList = new ImageList();
                    imageList.Images.Add("device", ImageManipulator.Colorize(Properties.Resources.Speaker_16x16, DraraDex.Grey7));
                    imageList.Images.Add("devices", ImageManipulator.Colorize(Properties.Resources.SpeakerGroup_16x16, DraraDex.Grey7));
                    imageList.Images.Add("devicesError", Properties.Resources.SpeakerGroup_Error_16x16);
                    imageList.Images.Add("pagingZone", ImageManipulator.Colorize(Properties.Resources.AudioEdgePagingZoneIcon, DraraDex.Grey7));
                    imageList.Images.Add("physicalZone", ImageManipulator.Colorize(Properties.Resources.AudioEdgePhysicalZoneIcon, DraraDex.Grey7));
                    imageList.Images.Add("site", ImageManipulator.Colorize(Properties.Resources.AudioEdgeSiteIcon, DraraDex.Grey7));
                    imageList.Images.Add("siteUnavailable", ImageManipulator.Colorize(Properties.Resources.AudioEdgeSiteUnavailable_16x16, DraraDex.Grey7));
                    imageList.Images.Add("root", ImageManipulator.Colorize(Properties.Resources.Speaker_16x16, DraraDex.Yellow3));
                }
                return imageList;
            }
        }

        private static ImageList imageList;
        private ImageList imageList1;
        private Panel containerPanel;
        private TreeView speakersTreeView;

        public IList<Device> DeviceList { get; private set; }

        /// <summary>
        /// DeviceList is set before the await because CreateZoneListNode, reached through
        /// UpdateTreeViewNodes, reads it to look up device states for the same devices the sites
        /// were fetched for.
        /// </summary>
        public async Task LoadTreeViewAsync(IList<Device> devices)
        {
            DeviceList = devices;
            IAudioSiteApiService service = new AudioSiteApiService();
            sites = await service.GetFullSiteAsync(DeviceList);
            UpdateTreeViewNodes();
        }

        /// <summary>
        /// Whatever the panel holds, tree or message, is removed; the tree only comes back through
        /// UpdateTreeViewNodes, which clears the panel again and re-adds it.
        /// </summary>
        public void ResetTreeView()
        {
            if (containerPanel.Controls.Count > 0)
            {
                containerPanel.Controls.Clear();
            }

            containerPanel.Controls.Add(new MessageUserControl(Properties.Resources.AudioEdgeTreeLoading, Properties.Resources.Loader)
            {
                Dock = DockStyle.Fill
            });
        }

        public void UpdateTreeViewNodes()
        {
            // Clearing first matters because PopulateTreeView adds a fresh root node; without it a
            // second update would show two roots.
            speakersTreeView.Nodes.Clear();
            speakersTreeView.ImageList = ImageList;
            containerPanel.Controls.Clear();
            if (sites.Any())
            {
                // The zone list is saved before the tree is built, and a store failure is only
                // logged inside UpdateZoneListInXProtect, so the tree still appears.
                UpdateZoneListInXProtect(sites);
                PopulateTreeView(sites);
                containerPanel.Controls.Add(speakersTreeView);
            }
            else
            {
                // The message carries a link to the online user guide section for this mode.
                var messageUserControl = new MessageUserControl(
                                        Properties.Resources.AudioEdgeSitesNotFound,
                                        new List<string>() { OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionAudioManagerEdgeMode) });
                messageUserControl.Dock = DockStyle.Fill;
                containerPanel.Controls.Add(messageUserControl);
            }
        }

        /// <summary>
        /// Saves the zone list again, finds the tree node holding a zone with the same Id and
        /// refreshes its icon and text from zoneToUpdate. The result is true when that zone is also
        /// the recorded selection, so the caller can tell whether the shown selection was the zone
        /// that changed.
        /// </summary>
        public bool TryUpdateZoneAfterPagingSetup(AudioEdgeZone zoneToUpdate)
        {
            UpdateZoneListInXProtect(sites);
            var selectedNode = speakersTreeView.Nodes.Find(string.Empty, true).FirstOrDefault(n => n is AudioEdgeTreeNode audioEdgeTreeNode && audioEdgeTreeNode.Zone?.Id == zoneToUpdate.Id);
            var updatedNode = selectedNode as AudioEdgeTreeNode;
            updatedNode.Type = updatedNode.Type; // Update zone icon
            updatedNode.Text = zoneToUpdate.Name;
            return lastSelectedAudioEdgeTreeNode.Zone?.Id == zoneToUpdate.Id;
        }

        /// <summary>
        /// Flattens paging zones, physical zones and devices from every site into one list and
        /// hands it to the configuration service in a single call. Only the store exception type
        /// caught here is logged and swallowed; any other exception reaches the caller.
        /// </summary>
        private void UpdateZoneListInXProtect(List<AudioSiteItem> sites)
        {
            try
            {
                var zones = new List<AudioEdgeZone>();
                foreach (var site in sites)
                {
                    zones.AddRange(site.PagingZones);
                    zones.AddRange(site.PhysicalZones);
                    zones.AddRange(site.Devices);
                }
                var audioEdgeConfigService = new AudioEdgeConfigurationService();
                audioEdgeConfigService.UpdateZoneList(zones);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Log.Error("Error when updating zone list in database.", ex);
            }
        }

        private void PopulateTreeView(List<AudioSiteItem> sites)
        {
            // Only site nodes go directly under the root, so rootNode.Nodes[0] below is the first
            // site.
            AudioEdgeTreeNode rootNode = new AudioEdgeTreeNode(Properties.Resources.AudioEdgeSites, NodeType.Root, rootImageKey);
            foreach (AudioSiteItem site in sites)
            {
                AudioEdgeTreeNode siteNode = new AudioEdgeTreeNode(site);
                rootNode.Nodes.Add(siteNode);
                var pagingZonesNode = CreateZoneListNode(site, Properties.Resources.AudioEdgePagingZones, NodeType.PagingZones, NodeType.PagingZone);
                var physicalZonesNode = CreateZoneListNode(site, Properties.Resources.AudioEdgePhysicalZones, NodeType.PhysicalZones, NodeType.PhysicalZone);
                var unassignedDevicesNode = CreateZoneListNode(site, Properties.Resources.AudioEdgeStandaloneSpeakers, NodeType.UnassignedDevices, NodeType.Device);
                // A zone list node is attached only when it got at least one child, so a site
                // without usable zones shows no such group.
                if (pagingZonesNode.Nodes.Count > 0)
                {
                    siteNode.Nodes.Add(pagingZonesNode);
                }
                if (physicalZonesNode.Nodes.Count > 0)
                {
                    siteNode.Nodes.Add(physicalZonesNode);
                }
                if (unassignedDevicesNode.Nodes.Count > 0)
                {
                    siteNode.Nodes.Add(unassignedDevicesNode);
                }
            }
            if (rootNode.Nodes.Count > 0)
            {
                speakersTreeView.Nodes.Add(rootNode);
                // The rebuilt tree holds new node objects, so the earlier selection is looked up
                // by identity data. Example: a paging zone was selected and has since been
                // deleted; no node has its Zone Id, so the next lookup takes the node whose text
                // equals the old paging-zone list text and whose parent text equals the old site
                // text; if that list node is gone because no zones remain, the site node with the
                // same Site Id is chosen.
                if (lastSelectedAudioEdgeTreeNode != null)
                {
                    AudioEdgeTreeNode prevSelectedNode = null;
                    var allListData = speakersTreeView.Nodes.Find(string.Empty, true);
                    var allNodes = new List<AudioEdgeTreeNode>();
                    // Nodes of other types are dropped so the lookups can read Site, Zone and
                    // Type.
                    foreach (TreeNode node in allListData.Where(n => n is AudioEdgeTreeNode))
                    {
                        allNodes.Add(node as AudioEdgeTreeNode);
                    }
                    switch (lastSelectedAudioEdgeTreeNode.Type)
                    {
                        case NodeType.Site:
                            // Look for a node of the same site
                            prevSelectedNode = allNodes.FirstOrDefault(n => n.Site?.Id == lastSelectedAudioEdgeTreeNode.Site?.Id);
                            // If the site doesn't exist, look for a node under the same parent
                            if (prevSelectedNode == null)
                                prevSelectedNode = allNodes.FirstOrDefault(n => n.Parent?.Text == lastSelectedAudioEdgeTreeNode.Parent?.Text);
                            break;
                        case NodeType.Device:
                        case NodeType.PagingZone:
                        case NodeType.PhysicalZone:
                            // Look for a node of the same zone
                            prevSelectedNode = allNodes.FirstOrDefault(n => n.Zone?.Id == lastSelectedAudioEdgeTreeNode.Zone?.Id);
                            // If the zone doesn't exist, look for the zone list node of the same site and type
                            if (prevSelectedNode == null)
                                prevSelectedNode = allNodes.FirstOrDefault(n => n.Text == lastSelectedAudioEdgeTreeNode.Parent?.Text && n.Parent?.Text == lastSelectedAudioEdgeTreeNode.Parent?.Parent?.Text);
                            // If the zone list node doesn't exist, look for the site node
                            if (prevSelectedNode == null)
                                prevSelectedNode = allNodes.FirstOrDefault(n => n.Site?.Id == lastSelectedAudioEdgeTreeNode.Site?.Id && n.Type == NodeType.Site);
                            break;
                        default:
                            // Look for a node with the same name
                            prevSelectedNode = allNodes.FirstOrDefault(n => n.Text == lastSelectedAudioEdgeTreeNode.Text && n.Site?.Id == lastSelectedAudioEdgeTreeNode.Site?.Id);
                            break;
                    }

                    // When no lookup matched, the first site node is selected.
                    speakersTreeView.SelectedNode = prevSelectedNode != null ? prevSelectedNode : rootNode.Nodes[0];

                    // A recorded node with a parent expands the new selection only if it or its
                    // parent was expanded; a recorded node without a parent always expands it.
                    if (lastSelectedAudioEdgeTreeNode.Parent != null)
                    {
                        if (lastSelectedAudioEdgeTreeNode.IsExpanded || lastSelectedAudioEdgeTreeNode.Parent.IsExpanded)
                        {
                            speakersTreeView.SelectedNode.Expand();
                        }
                    }
                    else
                    {
                        speakersTreeView.SelectedNode.Expand();
                    }
                }
                else
                {
                    // With no earlier selection the first site is selected and opened, so its zone
                    // groups are visible on first load.
                    speakersTreeView.SelectedNode = rootNode.Nodes[0];
                    speakersTreeView.SelectedNode.Expand();
                }
            }
        }

        /// <summary>
        /// Builds one group node of rootNodeType for a site, holding a child of zoneNodeType per
        /// zone. Only zones that list at least one device object id or are marked standalone get a
        /// child. Each child gets its Type and Site set so the selection restore and node drawing
        /// can read them.
        /// </summary>
        private AudioEdgeTreeNode CreateZoneListNode(AudioSiteItem site, string nodeName, NodeType rootNodeType, NodeType zoneNodeType)
        {
            // Site is set on the group node too, so the default restore branch can match it by
            // both text and Site Id.
            AudioEdgeTreeNode items = new AudioEdgeTreeNode(nodeName, rootNodeType, null) { Site = site };
            List<AudioEdgeZone> zones = new List<AudioEdgeZone>();
            // For any other rootNodeType zones stays empty and the group node comes back with no
            // children.
            switch (rootNodeType)
            {
                case NodeType.PagingZones:
                    zones = site.PagingZones;
                    break;
                case NodeType.PhysicalZones:
                    zones = site.PhysicalZones;
                    break;
                case NodeType.UnassignedDevices:
                    // Device states are looked up from the FQIDs stored in each Device's UserData.
                    // Standalone speakers whose matching state is disabled are left out of the
                    // tree; a speaker without a matching state stays.
                    var deviceStates = DeviceStateService.Instance.GetStatesForFqids(DeviceList.Select(d => d.UserData as VideoOS.Platform.FQID).ToList());
                    // Site.Devices may be null, and then zones becomes an empty list. The lookup also
                    // takes the first state whose ObjectId string equals the zone Id, so ids must
                    // be formatted the same way on both sides.
                    zones = site.Devices?.Where(d => deviceStates.FirstOrDefault(ds => d.Id == ds.Fqid.ObjectId.ToString())?.IsDisabled != true).ToList() ?? new List<AudioEdgeZone>();
                    break;
                default:
                    break;
            }

            foreach (var zone in zones.Where(z => z.DevicesObjectIds.Any() || z.IsStandalone))
            {
                items.Nodes.Add(new AudioEdgeTreeNode(zone)
                {
                    Type = zoneNodeType,
                    Site = site
                });
            }

            return items;
        }

        /// <summary>
        /// Handles the after select node event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The arg parameters.</param>
        private void AudioEdgeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Exceptions, including ones thrown by OnNodeSelected subscribers, are sent to the
            // tracker and not rethrown.
            try
            {
                AudioEdgeTreeNode selectedNode = e.Node as AudioEdgeTreeNode;
                // A node that is not an AudioEdgeTreeNode leaves the previous record in place but
                // still raises OnNodeSelected.
                if (selectedNode != null)
                {
                    lastSelectedAudioEdgeTreeNode = selectedNode;
                }

                OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        /// <summary>
        /// Paints only AudioEdgeTreeNode nodes, with colours chosen by selection and focus.
        /// Example: a selected node in the focused tree gets a Blue4 background with white text;
        /// the same node after focus leaves gets Grey3 with black text; an unselected node gets
        /// white with Grey9 text either way.
        /// </summary>
        private void AudioEdgeTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node != null && e.Node is AudioEdgeTreeNode customNode)
            {
                var selected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;
                // A node without its own font uses the tree's font.
                var font = e.Node.NodeFont ?? e.Node.TreeView.Font;

                if (!e.Node.TreeView.Focused)
                {
                    e.Graphics.FillRectangle(new SolidBrush(selected ? DraraDex.Grey3 : Color.White), e.Bounds);
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, selected ? Color.Black : DraraDex.Grey9, TextFormatFlags.VerticalCenter);
                }
                else
                {
                    e.Graphics.FillRectangle(new SolidBrush(selected ? DraraDex.Blue4 : Color.White), e.Bounds);
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, selected ? Color.White : DraraDex.Grey9, TextFormatFlags.VerticalCenter);
                }

                if (customNode.Type == NodeType.Site)
                {
                    // An unavailable site is painted over again with a white background and Grey4
                    // text, so it never shows the selection highlight.
                    if (!customNode.Site.Available)
                    {
                        e.Graphics.FillRectangle(new SolidBrush(Color.White), e.Bounds);
                        TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, DraraDex.Grey4, TextFormatFlags.VerticalCenter);
                    }
                }
            }
        }
    }
}
