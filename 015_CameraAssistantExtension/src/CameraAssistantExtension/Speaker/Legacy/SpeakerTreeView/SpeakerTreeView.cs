/*
 * Builds a WinForms tree of speakers from the folder hierarchy that a DeviceTreeFinder returns,
 * and keeps the shared AudioConfiguration's FolderToAudioGroupMap in step with it.
 * SetAudioConfiguration stores the configuration and starts RefreshSpeakerTreeViewAsync. That
 * method counts nodes for the loading indicator and then calls PopulateSpeakerTreeView, which
 * walks the folders recursively through AddChildren, creating folder, zone and speaker nodes,
 * prunes map entries whose items no longer resolve, and rolls speaker lists up into folder groups.
 * Afterwards it either reports speakers that appear in more than one folder and disables the tree,
 * or saves the configuration and marks unresponsive speakers. A search box filters AllNodes into a
 * list view that takes the tree's place until an item is double-clicked or the search is cleared.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Wizard;
using CameraAssistantExtension.Speaker.Legacy.ZoneManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
    /// <summary>
    /// Used to display Speakers and Speaker managment processes in a tree structure.
    /// </summary>
    public class SpeakerTreeView : UserControl
    {
        /// <summary>
        /// Assigned by SetAudioConfiguration; the node-building methods index its
        /// FolderToAudioGroupMap directly, so it must be set before any of them run.
        /// </summary>
        private AudioConfiguration audioConfiguration ;
        /// <summary>
        /// Maps a speaker's ObjectId to its node; the first node added for an id is kept because
        /// later adds check ContainsKey first.
        /// </summary>
        private readonly Dictionary<Guid, SpeakerTreeNode> speakerIdToNode = new Dictionary<Guid, SpeakerTreeNode>();
        /// <summary>
        /// FQIDs of speakers placed in a zone during the build; AddChildren compares against these
        /// by ObjectId and skips creating plain speaker nodes for them.
        /// </summary>
        private List<FQID> devicesAlreadyInZone = new  List<FQID>();
        /// <summary>
        /// Counts how often each device FQID occurs across all folders; any count above 1 makes
        /// RefreshSpeakerTreeViewAsync report duplicates instead of saving.
        /// </summary>
        private Dictionary<FQID, int> duplicateSpeakersDictionary = new Dictionary<FQID, int>();
        /// <summary>
        /// All the nodes in the Speaker Tree 
        /// </summary>
        public List<SpeakerTreeNode> AllNodes { get; } = new List<SpeakerTreeNode>();

        /// <summary>
        /// Property key read from a folder's ConfigurationItem to find the Guid of the speaker item
        /// that backs the folder; Localizable(false) keeps designer tooling from treating it as
        /// translatable text.
        /// </summary>
        [Localizable(false)]
        private readonly string idKey = "Id";

        /// <summary>
        /// Container that owns the image list and tool tip; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Drawn in OwnerDrawText mode, so SpeakersTreeView_DrawNode paints every node's text and
        /// background.
        /// </summary>
        private TreeView speakersTreeView;
        /// <summary>
        /// Progress indicator initialised with the node count and ticked once per folder, zone node
        /// or created speaker node during the build.
        /// </summary>
        private LoadingUserControl loadingUserControl1;
        private ImageList imageList1;
        private TableLayoutPanel OuterTablePanel;
        private TableLayoutPanel SearchTableLayout;
        private TextBox textBox1;
        private Label SearchLabel;
        private Button ClearSearchButton;
        /// <summary>
        /// Shown in place of speakersTreeView while search results are displayed; only one of the
        /// two is visible at a time.
        /// </summary>
        private ListView SearchListView;
        private ToolTip toolTip1;

        /// <summary>
        /// Constructor for the TreeView Control
        /// </summary>
        public SpeakerTreeView()
        {
            // The search list starts hidden and the tree takes the height left over by the loading
            // control and the search row.
            InitializeComponent();
            SearchListView.Hide();
            // For example, a 400 pixel control with a 30 pixel loading control and a 25 pixel
            // search row gives the tree 345 pixels.
            this.speakersTreeView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
        }

        /// <summary>
        /// The node that is currently selected.
        /// </summary>
        public SpeakerTreeNode SelectedNode { get => (SpeakerTreeNode)speakersTreeView.SelectedNode;
            // The getter casts the TreeView's selection; a null selection yields null, and every
            // node this control adds is a SpeakerTreeNode.
            set => speakersTreeView.SelectedNode = value; }

        /// <summary>
        /// The speaker Audio Group controller from Optimizer
        /// </summary>
        public CameraAssistantExtension.Speaker.Common.AudioGroupController AudioGroupController { get; set; }

        /// <summary>
        /// The Topmost node in the tree view.
        /// </summary>
        public SpeakerTreeNode TopNode { get; private set; }

        /// <summary>
        /// Raised when the configuration stored in the <see cref="SpeakerTreeView"/> changes. 
        /// Called when the speaker management is locally altering the tree.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;

        /// <summary>
        /// Raised when the user right-clicks on the treeview. The MouseEventArgs of the context menu is passed.
        /// </summary>
        public event MouseEventHandler OnContextMenuRequested;

        /// <summary>
        /// Raised when the entire configuration has been added to the SpeakerTreeView
        /// </summary>
        public event EventHandler OnLoadingComplete;

        /// <summary>
        /// Fires every time a node is selected by the tree view. Same functionality as  <see cref="TreeView.AfterSelect"/>.
        /// </summary>
        public event TreeViewEventHandler OnNodeSelected;

        /// <summary>
        /// Returns the treenode of a speaker, if the SpeakerTreeView has a node with the requested FQID.
        /// </summary>
        /// <param name="fqid">The FQID of the requested speaker.</param>
        /// <param name="node">The node if speaker exists.</param>
        /// <returns><see langword="true"/> if speaker exists, else false.</returns>
        public bool TryGetSpeakerNode(FQID fqid, out SpeakerTreeNode node)
        {
            // Lookup uses only ObjectId, so any FQID with the same ObjectId finds the node.
            if (speakerIdToNode.ContainsKey(fqid.ObjectId))
            {
                node = speakerIdToNode[fqid.ObjectId];
                return true;
            }

            node = null;
            return false;
        }

        /// <summary>
        /// Creates a node in the treeview that represents a speaker in a folder. If the node exists the function edits
        /// the node and adds it to the treview.
        /// </summary>
        /// <param name="parentNode">The node where the speaker will be placed.</param>
        /// <param name="fqid">The FQID of the instance of the speaker.</param>
        public void CreateNodeInFolder(SpeakerTreeNode parentNode, FQID fqid)
        {
            // Any exception is tracked and swallowed; steps completed before the failure, such as
            // adding the speaker to the parent group's list, remain in place.
            try
            {
                var speaker = Configuration.Instance.GetItem(fqid);

                // The parent node must carry an AudioGroup whose ObjectId is a key in
                // FolderToAudioGroupMap; otherwise the indexer below throws and the catch handles
                // it.
                var parentFqid = parentNode.AudioGroup.Id;

                // Records the speaker in the parent folder's group; an ObjectId already present is
                // ignored.
                this.TryAddSpeakerToAudioGroup(this.audioConfiguration.FolderToAudioGroupMap[parentFqid.ObjectId],
                    fqid);

                // Every speaker also gets its own AudioGroup keyed by its own ObjectId, holding
                // just itself and pointing at the folder as parent.
                if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(fqid.ObjectId))
                {
                    AudioGroup audioGroup = new AudioGroup
                    {
                        Name = speaker.Name,
                        Id = fqid,
                        Parent = parentNode.AudioGroup.Id.ObjectId
                    };
					audioConfiguration.FolderToAudioGroupMap.Add(fqid.ObjectId, audioGroup);
                    this.TryAddSpeakerToAudioGroup(this.audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId], fqid);
                }
                else
                {
                    // An existing entry keeps its SpeakerList and other saved data; only the name
                    // and parent are refreshed from the current configuration.
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Name = speaker.Name;
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Parent = parentNode.AudioGroup.Id.ObjectId;
                }

                SpeakerTreeNode deviceNode = new SpeakerTreeNode(speaker.Name)
                {
                    NodeImageKey = 2,
                    AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                    NodeType = Types.Speaker,
                    ErrorType = ErrorTypes.Nothing
                };

                this.AllNodes.Add(deviceNode);

                // The node is attached to the parent on the UI thread only when the tree has a
                // handle; without one it is still recorded in AllNodes and the lookup but not
                // attached.
                if (speakersTreeView.IsHandleCreated)
                {
                    speakersTreeView?.Invoke(new Action(() => { parentNode.Nodes.Add(deviceNode); }));
                }

                // A speaker reached a second time (a duplicate in another folder) keeps its first
                // node in the lookup.
                if (!this.speakerIdToNode.ContainsKey(speaker.FQID.ObjectId))
                {
                    this.speakerIdToNode.Add(speaker.FQID.ObjectId, deviceNode);
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Creates a node in the treeview that represents a speaker in a zone. If the node exists the function edits
        /// the node and adds it to the treview.
        /// </summary>
        /// <param name="parentNode">The node where the speaker will be placed.</param>
        /// <param name="fqid">The FQID of the instance of the speaker.</param>
        /// <param name="leaderId">The ID of the speaker's leader device.</param>
        public void CreateNodeInZone(SpeakerTreeNode parentNode, FQID fqid, Guid leaderId)
        {
            // Exceptions, including a missing map entry for the speaker, are tracked and
            // swallowed.
            try
            {
                var speaker = Configuration.Instance.GetItem(fqid);

                // A speaker that no longer resolves in the configuration is skipped without
                // creating a node.
                if(speaker != null)
                {
                    SpeakerTreeNode deviceNode = new SpeakerTreeNode(speaker.Name)
                    {
                        NodeImageKey = 2,
                        AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                        NodeType = Types.SpeakerInZone,
                        ErrorType = ErrorTypes.Nothing
                    };

                    // The leader's node text becomes the Resources.Leader text, a dash and the
                    // group name, e.g. the leader text followed by " - Speaker A".
                    if (deviceNode.AudioGroup.Id.ObjectId == leaderId)
                    {
                        deviceNode.Text = Resources.Leader + " - " + deviceNode.AudioGroup.Name;
                    }

                    this.AllNodes.Add(deviceNode);

                    // When called from CreateZoneNode during a build, the zone node is not yet
                    // part of the TreeView, so the node is added directly without marshalling to
                    // the UI thread.
                    parentNode.Nodes.Add(deviceNode);

                    // Same first-wins rule as in CreateNodeInFolder.
                    if (!this.speakerIdToNode.ContainsKey(speaker.FQID.ObjectId))
                    {
                        this.speakerIdToNode.Add(speaker.FQID.ObjectId, deviceNode);
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Sets a new audio configuration. Starts the tree building process.
        /// </summary>
        /// <param name="audioConfigurationIn"></param>
        public void SetAudioConfiguration(AudioConfiguration audioConfigurationIn)
        {
            // Replaces the configuration and starts a full rebuild; the refresh is not awaited, so
            // this returns while loading continues, and the Track call reports its outcome.
            try
            {
                audioConfiguration = audioConfigurationIn;
                // Recolors the folder images in place; each call colorizes the already colorized
                // images again.
                this.SetUpIcons();
                RefreshSpeakerTreeViewAsync().Track(Tracker.Instance, "Refresh Speaker Tree View");
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Only the currently visible one of the tree and search list is resized, using the same
        /// height formula as the constructor.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if(!SearchListView.Visible)
            {
                this.speakersTreeView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
            }
            else
            {
                this.SearchListView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
            }
        }

        /// <summary>
        /// For each direct folder child of the given node, empties its SpeakerList and refills it
        /// with every Speaker-type node below it. Zone nodes and speakers inside zones
        /// (SpeakerInZone) are not collected, so a folder's list holds only its plain speakers.
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root)
        {
            foreach (SpeakerTreeNode node in root.Nodes)
            {
                if (node.NodeType == Types.Folder)
                {
                    node.AudioGroup.SpeakerList.Clear();
                    this.AddAllSpeakersDownwards(node, node.AudioGroup);
                }
            }
        }

        /// <summary>
        /// Adds every Speaker child of the node to the given group and descends into subfolders
        /// with that same group, so the group collects all descendants; e.g. folder A with speaker
        /// s1 and subfolder B holding s2 ends with A's list [s1, s2].
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root, AudioGroup audioGroup)
        {
            root.Nodes.Cast<SpeakerTreeNode>().ToList().ForEach(node =>
            {
                if (node.NodeType == Types.Speaker)
                {
                    this.TryAddSpeakerToAudioGroup(audioGroup, node.AudioGroup.Id);
                }
                else if (node.NodeType == Types.Folder)
                {
                    AddAllSpeakersDownwards(node, audioGroup);
                }
            });
            // Each folder child then runs the one-argument overload on this same node, which
            // clears and rebuilds the lists of all of this node's folder children, so nested
            // folders get their own descendant lists too.
            root.Nodes.Cast<SpeakerTreeNode>().Where(node => node.NodeType == Types.Folder).ToList()
                .ForEach(node => AddAllSpeakersDownwards(root));
        }

        /// <summary>
        /// Builds the node for one folder and everything under it, then attaches it to treeNode;
        /// the ref lets the recursion pass the new node down as the next parent.
        /// </summary>
        private void AddChildren(ref SpeakerTreeNode treeNode, Folder folder)
        {
            // Folder UserData is expected to be a ConfigurationItem whose "Id" property holds the
            // Guid of the speaker item that represents this folder.
            var configurationItem = (ConfigurationItem)folder.UserData;
            var idProperty = configurationItem.Properties.FirstOrDefault(p => p.Key == this.idKey);

            // A missing, unparsable or empty Id logs an error and skips the folder together with
            // its whole subtree.
            if (idProperty == null || idProperty.Value == null ||
                !Guid.TryParse(idProperty.Value, out var speakerId) || speakerId == Guid.Empty)
            {
                Telvonex.LoggerRegistryConfig.Log.Error($"SpeakerTreeView: Could not add children from folder: {folder.Name}");
                return;
            }

            // If no speaker item exists for the Guid, speakerItem is null and reading FQID throws;
            // nothing here catches it, so PopulateSpeakerTreeView's catch ends the build with
            // false.
            var speakerItem = Configuration.Instance.GetItem(speakerId, Kind.Speaker);
            var speakerFqid = speakerItem.FQID;

            // This fresh group is stored only when the map has no entry yet; an existing entry
            // keeps its saved zones and lists. The fresh object is still what gets passed to
            // CreateZoneNode.
            AudioGroup audioGroup = new AudioGroup
            {
                Name = folder.Name,
                Id = speakerFqid,
            };
            if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(speakerFqid.ObjectId))
            {
                audioConfiguration.FolderToAudioGroupMap.Add(speakerFqid.ObjectId, audioGroup);
            }
            // The root node has no AudioGroup, so top-level folders keep whatever Parent their
            // entry already held.
            if (treeNode.AudioGroup != null)
            {
                audioConfiguration.FolderToAudioGroupMap[audioGroup.Id.ObjectId].Parent = treeNode.AudioGroup.Id.ObjectId;
            }

            SpeakerTreeNode currentNode = new SpeakerTreeNode(folder.Name)
            {
                ImageIndex = 0,
                AudioGroup = audioConfiguration.FolderToAudioGroupMap[speakerFqid.ObjectId],
                NodeType = Types.Folder,
            };
            currentNode.AudioGroup.IsFolder = true;

            AllNodes.Add(currentNode);
            // Zones are built before this folder's devices so that devicesAlreadyInZone already
            // lists their speakers when the devices below are checked.
            if (audioConfiguration.FolderToAudioGroupMap[speakerFqid.ObjectId].ZoneList.Count > 0)
            {
                // A copy of ZoneList is passed because CleanUpZone can remove zones from the
                // original while the list is iterated.
                CreateZoneNode(audioConfiguration.FolderToAudioGroupMap[speakerFqid.ObjectId].ZoneList.ToList(), currentNode, speakerFqid, audioGroup);
            }
            foreach (Folder subFolder in folder.FolderList)
            {
                this.AddChildren(ref currentNode, subFolder);
            }

            foreach (Device device in folder.DeviceList)
            {
                // Every occurrence is counted, including speakers that are skipped because they
                // belong to a zone.
                if (!this.duplicateSpeakersDictionary.ContainsKey((FQID) device.UserData))
                {
                    this.duplicateSpeakersDictionary.Add((FQID) device.UserData, 0);
                }

                this.duplicateSpeakersDictionary[(FQID) device.UserData]++;

                // Speakers already placed in a zone get no plain speaker node here, and only
                // created nodes tick the loading indicator.
                if (this.devicesAlreadyInZone.Where(id => id.ObjectId == ((FQID) device.UserData).ObjectId).Count() == 0)
                {
                    CreateNodeInFolder(currentNode, (FQID)device.UserData);
                    try
                    {
                        if (this.IsHandleCreated)
                        {
                            // Progress updates are posted to the UI thread; a control disposed in
                            // the meantime raises ObjectDisposedException, which is ignored.
                            this.BeginInvoke(new Action(() =>
                            {
                                loadingUserControl1.ObjectLoaded();
                            }));
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // If the control is disposed, we don't need to do anything
                    }
                }
            }

            // The folder is attached to its parent only after its zones, subfolders and devices
            // are built.
            treeNode.Nodes.Add(currentNode);

            try
            {
                // One further progress tick for the folder itself.
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        loadingUserControl1.ObjectLoaded();
                    }));
                }
            }
            catch (ObjectDisposedException)
            {
                // If the control is disposed, we don't need to do anything
            }
        }

        /// <summary>
        /// Returns folders plus devices at every level. For example, two top folders, the first
        /// with 3 devices and one subfolder with 1 device, the second empty, give 2 + 3 + (1 + 1) =
        /// 7.
        /// </summary>
        private int CalculateNodeCount(IEnumerable<Folder> root)
        {
            // Counts all folder items currently
            int count = root.Count();

            foreach (var subFolder in root)
            {
                count += subFolder.DeviceList.Count();
                if (subFolder.FolderList.Count() > 0)
                {
                    // add all the nodeCount for the subfolders
                    count += this.CalculateNodeCount(subFolder.FolderList.ToList());
                }
            }

            return count;
        }

        /// <summary>
        /// Clearing the text fires SearchField_TextChanged, which hides this button and shows the
        /// search label again; the tree gets the full control height until the next resize
        /// recalculates it.
        /// </summary>
        private void ClearSearchButton_Click(object sender, EventArgs e)
        {
            SearchListView.Hide();
            this.speakersTreeView.Show();
            this.speakersTreeView.Height = this.Height;
            this.textBox1.Text = string.Empty;
        }

        /// <summary>
        /// Returns true when the whole build succeeded and false when an exception was tracked; the
        /// caller saves only on true.
        /// </summary>
        private bool PopulateSpeakerTreeView(TreeView treeView, IEnumerable<Folder> folderList)
        {
            try
            {
                var root = new SpeakerTreeNode(Resources.SpeakerRootNode)
                {
                    NodeImageKey = 2,
                    NodeType = Types.Root
                };

                // TopNode is set before the tree is filled and is the node that ends up in the
                // TreeView.
                this.TopNode = root;

                foreach (var folder in folderList)
                {
                    AddChildren(ref root, folder);
                }

                // Clean up speakers that might have been removed after last config was saved 
                foreach (var entry in audioConfiguration.FolderToAudioGroupMap.ToList())
                {
                    // Entries whose Id no longer resolves are removed; enumerating a ToList copy
                    // allows removal from the dictionary inside the loop.
                    if (Configuration.Instance.GetItem(entry.Value.Id) == null)
                    {
                        audioConfiguration.FolderToAudioGroupMap.Remove(entry.Key);
                    }
                }

                // Speaker lists are rolled up only after pruning, so they reflect the final tree.
                this.AddAllSpeakersDownwards(root);

                // The root is added and the tree sorted on the UI thread; without a handle the
                // TreeView stays empty although the method still returns true.
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        root.Expand();
                        treeView.Nodes.Add(root);

                        treeView.Sort();
                    }));
                }

                // The configuration object, not this control, is passed as sender.
                this.ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);
                return true;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
                return false;
            }
        }

        /// <summary>
        /// Returns null when the zone has been deleted, otherwise the zone to display. At most one
        /// remaining speaker deletes the zone and removes it from the folder's ZoneList; e.g. a
        /// three-speaker zone that lost two speakers is deleted, while one that lost only one is
        /// recreated.
        /// </summary>
        private Zone CleanUpZone(List<FQID> speakersToKeep, Zone zone, SpeakerTreeNode folderNode, FQID fqid, AudioGroup audioGroup)
        {
            ZoneHandler zoneHandler = new ZoneHandler();
            Zone recreatedZone = zone;
            // A zone needs at least two speakers; the folder group's SpeakerList is overwritten
            // with whatever remains.
            if (speakersToKeep.Count <= 1)
            {
                zone.SpeakerList = speakersToKeep;
                zoneHandler.DeleteInvalidZone(zone);
                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].SpeakerList = speakersToKeep;
                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].ZoneList.Remove(zone);
                return null;
            }
            else if (speakersToKeep.Count  != zone.SpeakerList.Count() && zone.Owner.ObjectId == folderNode.AudioGroup.Id.ObjectId)
            {
                zone.SpeakerList = speakersToKeep;
                // Waits on the task's Result, so the build is blocked until the zone has been
                // recreated.
                recreatedZone = zoneHandler.SetUpRecreatedZoneAsync(zone.SpeakerList, zone.Name, audioGroup, audioConfiguration, zone.Volume).Result;
                recreatedZone.Owner = zone.Owner;
                // Every folder zone that shares any remaining speaker is replaced by the recreated
                // zone; iterating ToList copies allows assigning into the original lists.
                foreach (var folder in audioConfiguration.FolderToAudioGroupMap.Values.ToList())
                {
                    foreach (var folderZone in  folder.ZoneList.ToList())
                    {
                        if (folderZone.SpeakerList.Intersect(speakersToKeep).Any())
                        {
                            int index = folder.ZoneList.IndexOf(folderZone);
                            if (index != -1) 
                            {
                                folder.ZoneList[index] = recreatedZone;
                            }
                        }
                    }
                }                
                return recreatedZone;
            }
            return recreatedZone;
        }

        /// <summary>
        /// For each saved zone, keeps only speakers that still resolve, lets CleanUpZone delete or
        /// recreate the zone, and adds a zone node with its speaker nodes under the folder when
        /// this folder owns the zone.
        /// </summary>
        private void CreateZoneNode(List<Zone> zoneList, SpeakerTreeNode folderNode, FQID fqid, AudioGroup audioGroup)
        {
            foreach (Zone zone in zoneList)
            {
                List<FQID> speakersToKeep = new List<FQID>();
                zone.SpeakerList.ForEach(speakerFqid =>
                {
                    if (VideoOS.Platform.Configuration.Instance.GetItem(speakerFqid) != null)
                    {
                        speakersToKeep.Add(speakerFqid);
                    }
                });
                var modifiedZone = CleanUpZone(speakersToKeep, zone, folderNode, fqid, audioGroup);
                if (modifiedZone != null)
                {
                    // Zones owned by another folder get no node here and their speakers are not
                    // marked as being in a zone.
                    if (modifiedZone.Owner.ObjectId == folderNode.AudioGroup.Id.ObjectId)
                    {
                        SpeakerTreeNode zoneNode = new SpeakerTreeNode(modifiedZone.Name)
                        {
                            NodeImageKey = 3,
                            AudioGroup = modifiedZone,
                            NodeType = Types.Zone
                        };
                        // Recorded before nodes are created so that AddChildren skips these
                        // speakers when it lists the folder's devices.
                        this.devicesAlreadyInZone.AddRange(modifiedZone.SpeakerList);

                        if (speakersToKeep.Count > 1)
                        {
                            folderNode.Nodes.Add(zoneNode);
                            if (this.IsHandleCreated)
                            {
                                this.BeginInvoke(new Action(() =>
                                {
                                    loadingUserControl1.ObjectLoaded();
                                }));
                            }

                            foreach (FQID zoneFqid in speakersToKeep)
                            {
                                // Each remaining speaker gets a child node; the one whose ObjectId
                                // matches the zone leader is labelled as leader.
                                this.CreateNodeInZone(zoneNode, zoneFqid, modifiedZone.Leader.ObjectId);
                            }

                            this.AllNodes.Add(zoneNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full rebuild: find folders, size and start the loading indicator, populate, hide the
        /// indicator, raise OnLoadingComplete, then either report duplicates or save and check
        /// device states.
        /// </summary>
        private async Task RefreshSpeakerTreeViewAsync()
        {
            try
            {
                var audioConfigurationService = new AudioConfigurationService();
                // Lists every speaker device, not just one per host, so duplicates across folders
                // can be counted.
                var speakerFinder = new DeviceTreeFinder(Kind.Speaker, onlyShowOneDevicePerHost: false);
                var folderList = (await speakerFinder.FindAllAsync()).ToList();

                var nodesToLoad = CalculateNodeCount(folderList);
                loadingUserControl1.Init(nodesToLoad);
                loadingUserControl1.Start();
                bool treeViewPopulated = PopulateSpeakerTreeView(speakersTreeView, folderList);
                WizardHelper.ShowIntroWizardWindow(false);
                this.Enabled = false;
                this.Enabled = true;
                loadingUserControl1.Stop();
                loadingUserControl1.Hide();
                // Both sender and event args are null, so handlers must not rely on them.
                OnLoadingComplete?.Invoke(null, null);
                // Duplicates are FQIDs that AddChildren counted more than once across all folders.
                var duplicates = this.duplicateSpeakersDictionary.Where(keyValue => keyValue.Value > 1).Select(p => p.Key).ToList();

                // When duplicates are present, the configuration is not saved and device states
                // are not checked. The tree stays disabled. A tree that failed to build is not
                // saved either.
                if (duplicates.Count() > 0)
                {
                    speakersTreeView.Enabled = false;
                    string errorMessage = Resources.SpeakerDuplicatesMessage + System.Environment.NewLine;
                    foreach (var id in duplicates)
                    {
                        errorMessage += System.Environment.NewLine + VideoOS.Platform.Configuration.Instance.GetItem(id).Name;
                    }
                    MessageBox.Show(errorMessage, Resources.SpeakerDuplicatesCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (treeViewPopulated)
                {
                    // Only the failure message about a newer server version shows a dialog; any
                    // other save exception is swallowed without a message.
                    try { audioConfigurationService.Save(audioConfiguration); }
                    catch (Exception ex) 
                    {
                        if (ex.Message.Contains("A newer version of the custom setting exists on the server.")) 
                        {
                            MessageBox.Show(Resources.SpeakerOtherUserError, Resources.SimultaneousUsage, MessageBoxButtons.OK);
                        }
                    }
                    // The state check is started without awaiting it; nodes are marked as results
                    // arrive.
                    this.UpdateDeviceStatesAsync().Track(Tracker.Instance, "Checking Device Status");
                }
            }
            catch (ObjectDisposedException)
            {
                // cancel if the control has been disposed
            }
        }

        /// <summary>
        /// Collects the FQIDs of speakers that have both a node and a map entry, asks
        /// DeviceStateService for their states, and flags every speaker that is not responding or
        /// disabled.
        /// </summary>
        private async Task UpdateDeviceStatesAsync()
        {
            var speakersFqids = new List<FQID>();
            foreach (var id in speakerIdToNode.Keys)
            {
                if (audioConfiguration.FolderToAudioGroupMap.ContainsKey(id))
                {
                    speakersFqids.Add(audioConfiguration.FolderToAudioGroupMap[id].Id);
                }
            }
            var notResponding = DeviceStatus.NotResponding;
            var fqidStates = await DeviceStateService.Instance.GetStatesForFqidsAsync(speakersFqids);
            fqidStates.Where(state => state.DeviceStatus == notResponding || state.IsDisabled).ToList().ForEach(speaker =>
            {
                var exc = new Exception(AudioErrors.NoConnection);
                // The node is looked up by the returned FQID's ObjectId; the AudioException is
                // added to the group and the node's ErrorType is set to Disconnected.
                this.speakerIdToNode[speaker.Fqid.ObjectId].AudioGroup.AudioExceptions.Add(
                    new AudioException { Error = ErrorTypes.Disconnected, CaughtException = exc });
                this.speakerIdToNode[speaker.Fqid.ObjectId].ErrorType = ErrorTypes.Disconnected;
            });
        }

        /// <summary>
        /// Runs the search only on Enter. Matching is a case-insensitive substring test over
        /// AllNodes, so folders, zones and speakers can all match; e.g. "spk" matches "Leader - Spk
        /// 1". Empty text on Enter returns to the tree.
        /// </summary>
        private void SearchField_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    if (this.textBox1.Text.Length > 0)
                    {
                        speakersTreeView.Hide();
                        SearchListView.Show();
                        this.SearchListView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
                        SearchListView.Items.Clear();
                        foreach (var node in this.AllNodes)
                        {
                            if (node.Text.ToLowerInvariant().Contains(this.textBox1.Text.ToLowerInvariant()))
                            {
                                // Tag keeps the node so a double-click can select it in the tree.
                                var infoNode = new ListViewItem
                                {
                                    Tag = node,
                                    Text = node.Text,
                                    ImageIndex = node.ImageIndex
                                };
                                SearchListView.Items.Add(infoNode);
                            }
                        }
                    }
                    else
                    {
                        SearchListView.Hide();
                        speakersTreeView.Show();                        
                        this.speakersTreeView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Shows the clear button while there is text and the placeholder label when the box is
        /// empty.
        /// </summary>
        private void SearchField_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.textBox1.Text.Length > 0)
                {
                    this.ClearSearchButton.Visible = true;
                    SearchLabel.Visible = false;
                }
                else
                {
                    this.ClearSearchButton.Visible = false;
                    SearchLabel.Visible = true;
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Returns to the tree, selects the double-clicked node, which raises AfterSelect and
        /// therefore OnNodeSelected, and clears the search text.
        /// </summary>
        private void SearchListView_DoubleClick(object sender, EventArgs e)
        {
            ListViewItem itm = SearchListView.SelectedItems[0];
            if (itm != null)
            {
                SpeakerTreeNode navigationToNodeAfterSearch = itm.Tag as SpeakerTreeNode;

                SearchListView.Hide();
                speakersTreeView.Show();
                this.speakersTreeView.Height = this.Height - this.loadingUserControl1.Height - this.SearchTableLayout.Height;
                this.SelectedNode = navigationToNodeAfterSearch;
                this.textBox1.Text = string.Empty;
            }
        }

        /// <summary>
        /// Images 0 and 1 are both registered as the folder image in InitializeComponent and are
        /// tinted with the folder color.
        /// </summary>
        private void SetUpIcons()
        {
            imageList1.Images[0] = imageList1.Images[0].Colorize(AudioThemeColors.FolderYellow);
            imageList1.Images[1] = imageList1.Images[1].Colorize(AudioThemeColors.FolderYellow);
        }

        /// <summary>
        /// Folder nodes get image key 0 after collapsing; other node types are left unchanged.
        /// </summary>
        private void SpeakerTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is SpeakerTreeNode treeNode)
                {
                    if (treeNode.NodeType == Types.Folder)
                    {
                        treeNode.NodeImageKey = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Folder nodes also get image key 0 after expanding.
        /// </summary>
        private void SpeakerTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is SpeakerTreeNode treeNode)
                {
                    if (treeNode.NodeType == Types.Folder)
                    {
                        treeNode.NodeImageKey = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            } 
        }

        /// <summary>
        /// Forwards the TreeView's AfterSelect unchanged; handler exceptions are tracked rather
        /// than thrown.
        /// </summary>
        private void SpeakerTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                this.OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// A right-click first clears the selection and then selects the node under the pointer, so
        /// clicking empty space leaves nothing selected and raises no context menu request.
        /// </summary>
        private void SpeakerTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    SelectedNode = null;
                    var point = new Point(e.X, e.Y);
                    SelectedNode = this.speakersTreeView.GetNodeAt(point) as SpeakerTreeNode;
                    if (this.SelectedNode != null)
                    {
                        OnContextMenuRequested?.Invoke(sender, e);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Paints each node's background and text itself: selected nodes use a blue fill with white
        /// text while the tree has focus, and a grey fill with black text otherwise.
        /// </summary>
        private void SpeakersTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            bool isSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;

            // Falls back to the tree's font when the node has none of its own.
            Font nodeFont = e.Node.NodeFont ?? e.Node.TreeView.Font;
            if (!e.Node.TreeView.Focused)
            {
                e.Graphics.FillRectangle(
                    new SolidBrush(isSelected ? DraraDex.Grey3 : Color.White),
                    e.Bounds);

                TextRenderer.DrawText(
                    e.Graphics,
                    e.Node.Text,
                    nodeFont,
                    e.Bounds,
                    isSelected ? Color.Black : DraraDex.Grey9);
            }
            else
            {
                e.Graphics.FillRectangle(
                    new SolidBrush(isSelected ? DraraDex.Blue4 : Color.White),
                    e.Bounds);

                
                TextRenderer.DrawText(
                    e.Graphics,
                    e.Node.Text,
                    nodeFont,
                    e.Bounds,
                    isSelected ? Color.White : DraraDex.Grey9);
            }
        }

        /// <summary>
        /// Appends the FQID unless the group already holds one with the same ObjectId; returns
        /// whether it was added.
        /// </summary>
        private bool TryAddSpeakerToAudioGroup(AudioGroup audioGroup, FQID newFQID)
        {
            if (audioGroup.SpeakerList.Any(fqid =>
                    fqid.ObjectId == newFQID.ObjectId))
            {
                return false;
            }

            audioGroup.SpeakerList.Add(newFQID);
            return true;
        }

        /// <summary>
        /// Disposes the owned components container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls; the image list's entries are keyed as folder (0
        /// and 1), speaker (2), speaker group (3) and further disconnected, error and lock
        /// variants.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpeakerTreeView));
            this.speakersTreeView = new TreeView();
            this.imageList1 = new ImageList(this.components);
            this.OuterTablePanel = new TableLayoutPanel();
            this.SearchTableLayout = new TableLayoutPanel();
            this.textBox1 = new TextBox();
            this.SearchLabel = new Label();
            this.ClearSearchButton = new Button();
            this.loadingUserControl1 = new LoadingUserControl();
            this.SearchListView = new ListView();
            this.toolTip1 = new ToolTip(this.components);
            this.OuterTablePanel.SuspendLayout();
            this.SearchTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // speakersTreeView
            // 
            this.speakersTreeView.BackColor = SystemColors.Window;
            this.speakersTreeView.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.speakersTreeView, "speakersTreeView");
            this.speakersTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.speakersTreeView.HideSelection = false;
            this.speakersTreeView.ImageList = this.imageList1;
            this.speakersTreeView.Name = "speakersTreeView";
            this.speakersTreeView.ShowNodeToolTips = true;
            this.speakersTreeView.AfterCollapse += new TreeViewEventHandler(this.SpeakerTreeView_AfterCollapse);
            this.speakersTreeView.AfterExpand += new TreeViewEventHandler(this.SpeakerTreeView_AfterExpand);
            this.speakersTreeView.DrawNode += new DrawTreeNodeEventHandler(this.SpeakersTreeView_DrawNode);
            this.speakersTreeView.AfterSelect += new TreeViewEventHandler(this.SpeakerTreeView_AfterSelect);
            this.speakersTreeView.MouseUp += new MouseEventHandler(this.SpeakerTreeView_MouseUp);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Folder_16x16.png");
            this.imageList1.Images.SetKeyName(1, "Folder_16x16.png");
            this.imageList1.Images.SetKeyName(2, "Speaker_16x16.png");
            this.imageList1.Images.SetKeyName(3, "SpeakerGroup_16x16.png");
            this.imageList1.Images.SetKeyName(4, "Speaker_Disconnected16x16.png");
            this.imageList1.Images.SetKeyName(5, "SpeakerGroup_Error_16x16.png");
            this.imageList1.Images.SetKeyName(6, "Speaker_Lock_16x16.png");
            this.imageList1.Images.SetKeyName(7, "Speaker_Error_16x16.png");
            // 
            // OuterTablePanel
            // 
            resources.ApplyResources(this.OuterTablePanel, "OuterTablePanel");
            this.OuterTablePanel.Controls.Add(this.SearchTableLayout, 0, 0);
            this.OuterTablePanel.Controls.Add(this.loadingUserControl1, 0, 1);
            this.OuterTablePanel.Controls.Add(this.speakersTreeView, 0, 2);
            this.OuterTablePanel.Controls.Add(this.SearchListView, 0, 3);
            this.OuterTablePanel.Name = "OuterTablePanel";
            // 
            // SearchTableLayout
            // 
            resources.ApplyResources(this.SearchTableLayout, "SearchTableLayout");
            this.SearchTableLayout.Controls.Add(this.textBox1, 2, 0);
            this.SearchTableLayout.Controls.Add(this.SearchLabel, 1, 0);
            this.SearchTableLayout.Controls.Add(this.ClearSearchButton, 0, 0);
            this.SearchTableLayout.Name = "SearchTableLayout";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.TextChanged += new EventHandler(this.SearchField_TextChanged);
            this.textBox1.KeyDown += new KeyEventHandler(this.SearchField_KeyDown);
            // 
            // SearchLabel
            // 
            resources.ApplyResources(this.SearchLabel, "SearchLabel");
            this.SearchLabel.Name = "SearchLabel";
            // 
            // ClearSearchButton
            // 
            resources.ApplyResources(this.ClearSearchButton, "ClearSearchButton");
            this.ClearSearchButton.Name = "ClearSearchButton";
            this.ClearSearchButton.UseVisualStyleBackColor = true;
            this.ClearSearchButton.Click += new EventHandler(this.ClearSearchButton_Click);
            // 
            // loadingUserControl1
            // 
            this.loadingUserControl1.BackColor = SystemColors.Window;
            resources.ApplyResources(this.loadingUserControl1, "loadingUserControl1");
            this.loadingUserControl1.Name = "loadingUserControl1";
            // 
            // SearchListView
            // 
            this.SearchListView.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.SearchListView, "SearchListView");
            this.SearchListView.HideSelection = false;
            this.SearchListView.LargeImageList = this.imageList1;
            this.SearchListView.MultiSelect = false;
            this.SearchListView.Name = "SearchListView";
            this.SearchListView.ShowItemToolTips = true;
            this.SearchListView.SmallImageList = this.imageList1;
            this.SearchListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.SearchListView.UseCompatibleStateImageBehavior = false;
            this.SearchListView.View = System.Windows.Forms.View.List;
            this.SearchListView.DoubleClick += new EventHandler(this.SearchListView_DoubleClick);
            // 
            // SpeakerTreeView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.OuterTablePanel);
            this.Name = "SpeakerTreeView";
            this.OuterTablePanel.ResumeLayout(false);
            this.OuterTablePanel.PerformLayout();
            this.SearchTableLayout.ResumeLayout(false);
            this.SearchTableLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
