/*
 * Builds a tree of audio sites, their paging zones, physical zones and unassigned speakers, and
 * reports node selection to the hosting control. On construction it shows a loading node, finds
 * online speakers on a background thread and asks each one for its details. It then passes that
 * list to the audio site service to build the site structure, and rebuilds the tree from the
 * result. The device list is kept in DeviceList so the host can look up credentials for a selected
 * node. One icon list is shared by every instance.
 */
#region Usings

using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.AudioManagerEdge.Admin.AudioTreeView;
using CameraAssistantExtension.AudioManagerEdge.Admin.Store.JsonSerialization;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion Usings

namespace CameraAssistantExtension.AudioManagerEdge.Admin.Forms
{
    /// <summary>
    /// Control is used for rendering audio sites in a tree view.
    /// </summary>
    internal class AudioEdgeTreeViewControl : UserControl
    {
        /// <summary>
        /// Shared by all instances and built lazily on the first read of ImageList, so the icons
        /// are colourized only once.
        /// </summary>
        private static ImageList imageList;

        #region Constructor

        /// <summary>
        /// Creates the control and starts loading
        /// the audio sites into the tree view.
        /// </summary>
        public AudioEdgeTreeViewControl()
        {
            // Double buffering reduces flicker while the tree is cleared and refilled.
            DoubleBuffered = true;

            // Must run before the refresh, because the refresh works on speakersTreeView, which
            // the designer code creates.
            InitializeComponent();

            // This is required for refreshing tree view
            RefreshTreeViewAsync(speakersTreeView).Track(Tracker.Instance, "Refresh devices and tree.");
        }

        #endregion Constructor

        /// <summary>
        /// Occurs when a node on the tree is selected.
        /// </summary>
        public event TreeViewEventHandler OnNodeSelected;

        /// <summary>
        /// Gets the Image list of the application.
        /// </summary>
        public static ImageList ImageList
        {
            get
            {
                if (imageList == null)
                {
                    imageList = new ImageList();
                    // Insertion order sets the indexes: "loading" is 0, "folder" 1, "device" 2 and
                    // "zone" 3. The loading node depends on index 0.
                    imageList.Images.Add("loading", ImageManipulator.Colorize(Resources.Loader, DraraDex.Yellow3));
                    imageList.Images.Add("folder", ImageManipulator.Colorize(Resources.Folder_16x16, DraraDex.Yellow3));
                    imageList.Images.Add("device", ImageManipulator.Colorize(Resources.Speaker_16x16, DraraDex.Grey7));
                    imageList.Images.Add("zone", ImageManipulator.Colorize(Resources.SpeakerGroup_16x16, DraraDex.Grey7));
                }

                // Return the instance.
                return imageList;
            }
        }

        /// <summary>
        /// Gets the list of Devices of the application.
        /// </summary>
        public IList<Device> DeviceList { get; private set; }

        #region Refresh the tree asynchronously

        private async Task RefreshTreeViewAsync(TreeView treeView)
        {
            treeView.Nodes.Clear();
            // Replaces the designer's imageList1, so the nodes resolve their image keys against
            // the shared list.
            treeView.ImageList = ImageList;

            // Add an initial node to show loading state while fetching devices and streams            
            var loadingNode = new TreeNode("Loading...", 0, 0); // Index 0 when image list contains spinner icon image
            treeView.Nodes.Add(loadingNode);
            treeView.ExpandAll();

            // DeviceList stays null until this await completes, which can be well after the
            // constructor has returned.
            DeviceList = await GetDeviceListAsync();
            IAudioSiteApiService service = new AudioSiteApiService();
            List<AudioSite> fetchedAudioSites = await service.GetFullAudioSiteStructureAsync(DeviceList);
            PopulateTreeView(treeView, fetchedAudioSites);
        }

        private async Task<List<Device>> GetDeviceListAsync()
        {
            var onlineDevices = new List<Device>();
            // FindAll runs on the thread pool so the device search does not block the UI thread.
            // Only speakers are kept.
            await Task.Run(() =>
            {
                var deviceFinder = new DeviceFinder(true, false);
                onlineDevices = deviceFinder.FindAll("/")
                .Where(d => d.DeviceType == DeviceType.Speaker).ToList();
            });

            // Every detail request is started before any is awaited, so they run at the same time.
            // If one of them fails, WhenAll rethrows and the tree is not populated.
            var tasks = onlineDevices.Select(i => i.RequestDeviceDetailsAsync());
            await Task.WhenAll(tasks);

            return onlineDevices;
        }

        #endregion Refresh the tree asynchronously

        #region Populate tree with sites

        private void PopulateTreeView(TreeView treeView, List<AudioSite> sites)
        {
            // Removes the loading node. If no site is returned, the tree is left empty.
            treeView.Nodes.Clear();
            // The root uses the "device" icon key even though it is not a device.
            AudioEdgeTreeNode rootNode = new AudioEdgeTreeNode("Audio sites", NodeType.Root, "device");

            foreach (var site in sites)
            {
                AudioEdgeTreeNode siteNode = new AudioEdgeTreeNode(site);
                rootNode.Nodes.Add(siteNode);
                // The three folder nodes are created for each site but attached only if they get
                // children, so empty folders never appear.
                AudioEdgeTreeNode pagingZonesNode = new AudioEdgeTreeNode("Paging zones", NodeType.PagingZones, "folder");
                AudioEdgeTreeNode physicalZonesNode = new AudioEdgeTreeNode("Physical zones", NodeType.PhysicalZones, "folder");
                AudioEdgeTreeNode unassignedDevicesNode = new AudioEdgeTreeNode("Unassigned speakers", NodeType.UnassignedDevices, "folder");

                foreach (var zone in site.Zones)
                {
                    // If source selections are empty it means it's neither a paging zone or a physical one
                    if (zone.DestinationConfig.SourceSelections.Any())
                    {
                        foreach (var child in zone.ChildZones)
                        {
                            if (child.NodeType == NodeType.PagingZone)
                            {
                                pagingZonesNode.Nodes.Add(new AudioEdgeTreeNode(child));
                            }
                            else if (child.NodeType == NodeType.PhysicalZone)
                            {
                                physicalZonesNode.Nodes.Add(new AudioEdgeTreeNode(child));
                            }
                        }
                    }
                }
                if (pagingZonesNode.Nodes.Count > 0)
                {
                    // Folder order under a site is paging zones, then physical zones, then
                    // unassigned speakers.
                    siteNode.Nodes.Add(pagingZonesNode);
                }
                if (physicalZonesNode.Nodes.Count > 0)
                {
                    siteNode.Nodes.Add(physicalZonesNode);
                }
                foreach (var device in site.Devices)
                {
                    unassignedDevicesNode.Nodes.Add(new AudioEdgeTreeNode(device));
                }
                if (unassignedDevicesNode.Nodes.Count > 0)
                {
                    siteNode.Nodes.Add(unassignedDevicesNode);
                }
            }
            if (rootNode.Nodes.Count > 0)
            {
                treeView.Nodes.Add(rootNode);
                // Selecting the first site raises AfterSelect, so the host loads that site's page
                // without a click.
                treeView.SelectedNode = rootNode.Nodes[0];
            }
        }

        #endregion Populate tree with sites

        #region Events

        private void AudioEdgeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Subscriber exceptions are tracked here rather than passed back into the TreeView
                // event.
                OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #endregion Events

        #region Dispose and InitializeComponent

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A method required by the Visual Designer.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Loading nodes...");
            this.sitesTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.speakersTreeView = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.sitesTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // sitesTableLayout
            // 
            this.sitesTableLayout.ColumnCount = 1;
            this.sitesTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.sitesTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.sitesTableLayout.Controls.Add(this.speakersTreeView, 0, 0);
            this.sitesTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sitesTableLayout.Location = new System.Drawing.Point(0, 0);
            this.sitesTableLayout.Name = "sitesTableLayout";
            this.sitesTableLayout.RowCount = 1;
            this.sitesTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.sitesTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 652F));
            this.sitesTableLayout.Size = new System.Drawing.Size(380, 652);
            this.sitesTableLayout.TabIndex = 0;
            // 
            // speakersTreeView
            // 
            this.speakersTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.speakersTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.speakersTreeView.ImageIndex = 0;
            this.speakersTreeView.ImageList = this.imageList1;
            this.speakersTreeView.ItemHeight = 22;
            this.speakersTreeView.Location = new System.Drawing.Point(3, 3);
            this.speakersTreeView.Name = "speakersTreeView";
            treeNode1.Name = "loadingNode";
            treeNode1.Text = "Loading nodes...";
            treeNode1.ToolTipText = "Wait until the sites have been found.";
            this.speakersTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.speakersTreeView.SelectedImageIndex = 0;
            this.speakersTreeView.ShowRootLines = false;
            this.speakersTreeView.Size = new System.Drawing.Size(374, 646);
            this.speakersTreeView.TabIndex = 0;
            this.speakersTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AudioEdgeTreeView_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // AudioEdgeTreeViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sitesTableLayout);
            this.Name = "AudioEdgeTreeViewControl";
            this.Size = new System.Drawing.Size(380, 652);
            this.sitesTableLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel sitesTableLayout;
        private System.Windows.Forms.TreeView speakersTreeView;
        /// <summary>
        /// Assigned by the designer code but replaced at runtime by the shared ImageList.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components = null;
    }

    #endregion Dispose and InitializeComponent
}
