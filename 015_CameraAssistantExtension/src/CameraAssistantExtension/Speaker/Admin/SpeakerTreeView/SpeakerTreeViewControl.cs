/*
 * Loads speakers on a background task, builds a tree of folders, zones and speakers from them, and
 * writes each node's group into the audio configuration's FolderToAudioGroupMap, keyed by
 * ObjectId. SetAudioConfiguration must be called first, because every builder reads that map. The
 * nodes are built off the UI thread while detached and are attached through BeginInvoke. After a
 * completed build, the final stage cleans up the configuration and then either reports duplicate
 * speakers or saves and marks non-responding speakers. A search box filters the flat AllNodes list
 * into a list view, and double-clicking a result selects that node back in the tree.
 */
using Telvonex.DeviceBrowser;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Common.DeviceState;
using CameraAssistantExtension.Speaker.Client;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Admin.SpeakerTreeView
{
    public partial class SpeakerTreeViewControl : UserControl
    {
        /// <summary>
        /// Assigned in SetAudioConfiguration. Its FolderToAudioGroupMap holds groups for folders
        /// and for individual speakers, and the builders below both read and add to it.
        /// </summary>
        private AudioConfiguration audioConfiguration;

        /// <summary>
        /// Counts how often each device FQID appears across the folders visited by AddChildren.
        /// After a completed build, any key counted more than once triggers the duplicate warning
        /// and skips the save.
        /// </summary>
        private readonly Dictionary<FQID, int> duplicateSpeakersDictionary = new Dictionary<FQID, int>();

        /// <summary>
        /// Set once the tree has been built completely during the current refresh.
        /// </summary>
        private bool treeViewPopulated;

        /// <summary>
        /// Indexes into imageList1 that match the designer's SetKeyName order: 0 and 1 are folders,
        /// 2 speaker, 3 speaker group, 4 disconnected, 5 group error, 6 lock, 7 speaker error.
        /// </summary>
        public static readonly int AccessDeniedKey = 6;
        public static readonly int DisconnectedKey = 4;
        public static readonly int FolderClosedKey = 0;
        public static readonly int FolderOpenKey = 1;
        public static readonly int SpeakerErrorKey = 7;
        public static readonly int SpeakerGroupErrorKey = 5;
        public static readonly int SpeakerGroupKey = 3;
        public static readonly int SpeakerKey = 2;

        public SpeakerTreeViewControl()
        {
            // The search list starts hidden, so the tree gets whatever height is left after the
            // loading bar and the search row. OnResize and the search handlers repeat the same
            // formula.
            InitializeComponent();
            SearchListView.Hide();
            speakersTreeView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
        }

        /// <summary>
        /// A flat list of every folder, zone and speaker node created, so that search can scan it
        /// without walking the tree.
        /// </summary>
        public List<SpeakerTreeNode> AllNodes { get; } = new List<SpeakerTreeNode>();

        /// <summary>
        /// Maps a speaker's ObjectId to the first node created for it. The ContainsKey guards keep
        /// later duplicates out. The final refresh stage uses it to find nodes to mark as
        /// disconnected.
        /// </summary>
        public Dictionary<Guid, SpeakerTreeNode> SpeakerIdToNode { get; set; } =
            new Dictionary<Guid, SpeakerTreeNode>();

        /// <summary>
        /// Raised from the background population path, with the audio configuration as sender.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;
        /// <summary>
        /// Raised only when a right-click lands on a node.
        /// </summary>
        public event MouseEventHandler OnContextMenuRequested;
        /// <summary>
        /// Raised on the UI thread, with null sender and args, once loading has finished.
        /// </summary>
        public event EventHandler OnLoadingComplete;
        public event TreeViewEventHandler OnNodeSelected;
        public AudioGroupController AudioGroupController { get; set; }

        public SpeakerTreeNode SelectedNode
        {
            // This is a hard cast; every node this control adds is a SpeakerTreeNode.
            get => (SpeakerTreeNode) speakersTreeView.SelectedNode;
            set => speakersTreeView.SelectedNode = value;
        }

        /// <summary>
        /// Set to the new root at the start of population, before that root is attached to the
        /// TreeView.
        /// </summary>
        public SpeakerTreeNode TopNode { get; private set; }

        /// <summary>
        /// Adds a plain speaker under a folder node. It puts the speaker into the parent folder's
        /// group, then makes sure the speaker has its own group in the map. If the parent's
        /// ObjectId is missing from the map, the exception is tracked and no node is created.
        /// </summary>
        public void CreateNodeInFolder(SpeakerTreeNode parentNode, FQID fqid)
        {
            try
            {
                var item = Configuration.Instance.GetItem(fqid);
                var parentID = parentNode.AudioGroup.Id;

                var audioGroupConfigService = new AudioGroupService();
                audioGroupConfigService.TryToAdd(
                    audioConfiguration.FolderToAudioGroupMap[parentID.ObjectId],
                    fqid
                );

                if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(fqid.ObjectId))
                {
                    var audioGroup = new AudioGroup
                    {
                        Name = item.Name,
                        Id = fqid,
                        Parent = parentNode.AudioGroup.Id.ObjectId
                    };

                    audioConfiguration.FolderToAudioGroupMap.Add(fqid.ObjectId, audioGroup);
                    // A newly created speaker group lists the speaker itself as its only member.
                    audioGroupConfigService.TryToAdd(
                        audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                        fqid
                    );
                }
                else
                {
                    // An entry loaded from a saved configuration keeps its lists, but gets the
                    // current name and parent.
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Name = item.Name;
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Parent = parentNode.AudioGroup.Id.ObjectId;
                }

                var tree = new SpeakerTreeNode(item.Name)
                {
                    NodeImageKey = SpeakerKey,
                    AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                    NodeType = SpeakerTreeNode.Types.Speaker,
                    ErrorType = ErrorTypes.Nothing
                };

                AllNodes.Add(tree);

                parentNode.Nodes.Add(tree);

                // Only the first node for a speaker ObjectId is registered.
                if (!SpeakerIdToNode.ContainsKey(item.FQID.ObjectId)) SpeakerIdToNode.Add(item.FQID.ObjectId, tree);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Unlike CreateNodeInFolder, this adds nothing to the map. The speaker's ObjectId must
        /// already be a key; otherwise the lookup throws and the exception is tracked. A null item
        /// is skipped silently.
        /// </summary>
        public void CreateNodeInZone(SpeakerTreeNode parentNode, FQID fqid)
        {
            try
            {
                var item = Configuration.Instance.GetItem(fqid);

                if (item != null)
                {
                    var tree = new SpeakerTreeNode(item.Name)
                    {
                        NodeImageKey = SpeakerKey,
                        AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                        NodeType = SpeakerTreeNode.Types.SpeakerInZone,
                        ErrorType = ErrorTypes.Nothing
                    };

                    AllNodes.Add(tree);

                    parentNode.Nodes.Add(tree);

                    if (!SpeakerIdToNode.ContainsKey(item.FQID.ObjectId))
                        SpeakerIdToNode.Add(item.FQID.ObjectId, tree);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        public void MoveNode(SpeakerTreeNode oldParent, SpeakerTreeNode newParent, SpeakerTreeNode node)
        {
            // Changes only the tree, not any audio group. It is marshalled to the UI thread and
            // does nothing before the handle exists.
            if (IsHandleCreated)
                BeginInvoke(new Action(() =>
                {
                    oldParent.Nodes.Remove(node);
                    newParent.Nodes.Add(node);
                }));
        }

        /// <summary>
        /// The entry point. It stores the configuration, tints the folder icons and starts the
        /// asynchronous reload.
        /// </summary>
        public void SetAudioConfiguration(AudioConfiguration audioConfigurationIn)
        {
            try
            {
                audioConfiguration = audioConfigurationIn;
                SetUpIcons();
                RefreshSpeakerTreeView();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Gives the remaining height to whichever of the two views is visible.
            if (!SearchListView.Visible)
                speakersTreeView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
            else
                SearchListView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
        }

        /// <summary>
        /// For each folder directly under root, clears its group's SpeakerList and refills it with
        /// every Speaker node in that folder's subtree. Folder groups therefore list all speakers
        /// beneath them, not just their direct children. Zone children are not descended.
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root)
        {
            foreach (var node in root.Nodes.Cast<SpeakerTreeNode>())
            {
                if (node.NodeType != SpeakerTreeNode.Types.Folder) continue;
                node.AudioGroup.SpeakerList.Clear();
                AddAllSpeakersDownwards(node, node.AudioGroup);
            }
        }

        /// <summary>
        /// Adds each direct Speaker child's group Id to the given group, and recurses into
        /// subfolders while still using that same group. Example: Root &gt; A &gt; B &gt; s.
        /// Walking A adds s to A's list. The second pass at B then clears B's list and refills it,
        /// so both A and B end up listing s.
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root, AudioGroup audioGroup)
        {
            root.Nodes.Cast<SpeakerTreeNode>().ToList().ForEach(node =>
            {
                switch (node.NodeType)
                {
                    case SpeakerTreeNode.Types.Speaker:
                        var audioGroupConfigService = new AudioGroupService();
                        audioGroupConfigService.TryToAdd(audioGroup, node.AudioGroup.Id);
                        break;
                    case SpeakerTreeNode.Types.Folder:
                        AddAllSpeakersDownwards(node, audioGroup);
                        break;
                }
            });
            // For each subfolder, the single-argument overload runs on this node. That clears and
            // rebuilds the subfolders' own lists, so repeating it yields the same contents.
            root.Nodes.Cast<SpeakerTreeNode>().Where(node => node.NodeType == SpeakerTreeNode.Types.Folder).ToList()
                .ForEach(node => { AddAllSpeakersDownwards(root); });
        }

        /// <summary>
        /// Builds one folder node, including its zones and speakers, and recurses into child
        /// folders. zonedDevices carries speaker FQIDs that sit in zones of ancestor folders.
        /// Exceptions here are not caught locally; they end the whole build in
        /// PopulateSpeakerTreeView's catch.
        /// </summary>
        private void AddChildren(ref SpeakerTreeNode tn, Folder folder, List<FQID> zonedDevices)
        {
            var item = Configuration.Instance.GetItem(new Guid(folder.Id), Kind.Metadata);
            var currentFQID = item.FQID;

            AudioGroup audioGroup = new AudioGroup
            {
                Name = folder.Name,
                Id = currentFQID
            };

            // An existing entry, such as one from a saved configuration, is kept together with its
            // zones and speaker list. Only unknown folders get the fresh group.
            if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(currentFQID.ObjectId))
                audioConfiguration.FolderToAudioGroupMap.Add(currentFQID.ObjectId, audioGroup);

            // The root node has no group, so top-level folders keep whatever Parent they already
            // had.
            if (tn.AudioGroup != null)
                audioConfiguration.FolderToAudioGroupMap[audioGroup.Id.ObjectId].Parent = tn.AudioGroup.Id.ObjectId;

            var speakerGroupNode = new SpeakerTreeNode(folder.Name)
            {
                ImageIndex = FolderClosedKey,
                AudioGroup = audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId],
                NodeType = SpeakerTreeNode.Types.Folder
            };

            speakerGroupNode.AudioGroup.IsFolder = true;
            AllNodes.Add(speakerGroupNode);

            // Collects the ancestor zoned speakers plus every speaker in this folder's zones.
            // Devices in this list are not created as plain folder speakers here or in any
            // descendant. Example: if zone Z in folder A holds s, then device s is skipped in A
            // and also in A's child B.
            var speakersToCreate = new List<FQID>();
            speakersToCreate.AddRange(zonedDevices);

            foreach (var zone in audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId].ZoneList)
                speakersToCreate.AddRange(zone.SpeakerList);

            // Only zones owned by this folder get a node. Zones owned elsewhere still contribute
            // their speakers to speakersToCreate above.
            if (audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId].ZoneList.Count > 0)
                foreach (var zone in audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId].ZoneList)
                    if (zone.Owner.ObjectId == speakerGroupNode.AudioGroup.Id.ObjectId)
                    {
                        var zoneNode = new SpeakerTreeNode(zone.Name)
                        {
                            NodeImageKey = SpeakerGroupKey,
                            AudioGroup = zone,
                            NodeType = SpeakerTreeNode.Types.Zone
                        };

                        speakerGroupNode.Nodes.Add(zoneNode);

                        // One progress tick per zone, posted to the UI thread.
                        if (IsHandleCreated)
                            BeginInvoke(new Action(() => { loadingUserControl1.ObjectLoaded(); }));

                        foreach (var speakerFQID in zone.SpeakerList) CreateNodeInZone(zoneNode, speakerFQID);

                        AllNodes.Add(zoneNode);
                    }

            // Child folders are built depth-first, before this folder's own devices, and all of
            // them are attached to speakerGroupNode.
            foreach (var childFolder in folder.FolderList) AddChildren(ref speakerGroupNode, childFolder, speakersToCreate);

            // Finds speakers that are saved in this folder's group but are no longer among its
            // devices. They are collected first and removed afterwards, because removing while
            // enumerating would throw. Device UserData is cast to FQID throughout.
            var speakersInFolderNotInConfiguration = new List<FQID>();
            foreach (var speakerFQID in audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId].SpeakerList)
                if (folder.DeviceList.All(device => ((FQID) device.UserData).ObjectId != speakerFQID.ObjectId))
                    speakersInFolderNotInConfiguration.Add(speakerFQID);

            foreach (var speakerNotInConfiguration in speakersInFolderNotInConfiguration)
                audioConfiguration.FolderToAudioGroupMap[currentFQID.ObjectId].SpeakerList
                    .Remove(speakerNotInConfiguration);

            // Every device is counted for duplicate detection, including those skipped as zoned.
            foreach (var device in folder.DeviceList)
            {
                if (!duplicateSpeakersDictionary.ContainsKey((FQID) device.UserData))
                    duplicateSpeakersDictionary.Add((FQID) device.UserData, 0);

                duplicateSpeakersDictionary[(FQID) device.UserData]++;

                if (speakersToCreate.Count(id => id.ObjectId == ((FQID) device.UserData).ObjectId) == 0)
                {
                    CreateNodeInFolder(speakerGroupNode, (FQID) device.UserData);
                    try
                    {
                        // Skips the progress tick until the handle exists. An
                        // ObjectDisposedException, raised if the control is disposed during
                        // loading, is swallowed.
                        if (!IsHandleCreated) continue;
                        BeginInvoke(new Action(() => { loadingUserControl1.ObjectLoaded(); }));
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

            // The folder node is attached to its parent only after its whole subtree is built.
            tn.Nodes.Add(speakerGroupNode);

            try
            {
                // One progress tick per folder.
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => { loadingUserControl1.ObjectLoaded(); }));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Counts folders plus devices, recursively, to size the progress bar. Example: a folder
        /// with 2 devices and one subfolder holding 1 device gives 1 + 2 + (1 + 1) = 5.
        /// </summary>
        private int CalculateNodeCount(List<Folder> root)
        {
            var counter = root.Count();
            foreach (var folder in root)
            {
                counter += folder.DeviceList.Count();
                if (folder.FolderList.Count() > 0) counter += CalculateNodeCount(folder.FolderList.ToList());
            }

            return counter;
        }

        /// <summary>
        /// Returns to the tree view. This path gives the tree the full control Height, not the
        /// remaining height. Emptying the text fires TextChanged, which swaps the Clear button back
        /// to the label.
        /// </summary>
        private void ClearSearchButton_Click(object sender, EventArgs e)
        {
            SearchListView.Hide();
            speakersTreeView.Show();
            speakersTreeView.Height = Height;
            textBox1.Text = string.Empty;
        }

        /// <summary>
        /// Runs from the task continuation, not the UI thread. It builds the whole node tree while
        /// detached, rolls speaker lists up into folders, and then posts the attach to the UI
        /// thread.
        /// </summary>
        private void PopulateSpeakerTreeView(TreeView treeView, List<Folder> folderList)
        {
            try
            {
                var root = new SpeakerTreeNode("Contoso speakers")
                {
                    NodeImageKey = SpeakerKey,
                    NodeType = SpeakerTreeNode.Types.Root
                };

                TopNode = root;

                foreach (var folder in folderList)
                    AddChildren(ref root, folder, new List<FQID>());

                AddAllSpeakersDownwards(root);
                // Set only after the build and rollup succeed. If an exception is tracked instead,
                // the flag stays false and the final refresh stage skips all finishing steps.
                treeViewPopulated = true;

                // If the handle does not exist yet, the root is not added to the TreeView.
                if (IsHandleCreated)
                    BeginInvoke(new Action(() =>
                    {
                        root.Expand();

                        treeView.Nodes.Add(root);

                        treeView.Sort();
                    }));

                ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Runs three chained stages. The first finds speakers on the thread pool and starts the
        /// progress bar. The second passes that task, with the population action, to
        /// Tracker.TrackTaskResult. The third finishes up only when population completed and the
        /// handle exists.
        /// </summary>
        private void RefreshSpeakerTreeView()
        {
            try
            {
                // Shared with the stages through the closure. Stage one assigns it, and the
                // ContinueWith ordering lets the later stages read it.
                List<Folder> folderList = null;
                // Reset so the final stage can tell whether this refresh completed.
                treeViewPopulated = false;

                Task.Run(() =>
                    {
                        var finder = new SpeakerFinder();

                        folderList = finder.FindSpeakers();

                        var nodesToLoad = CalculateNodeCount(folderList);

                        if (IsHandleCreated)
                            BeginInvoke(new Action(() =>
                            {
                                loadingUserControl1.Init(nodesToLoad);
                                loadingUserControl1.Start();
                            }));
                    })
                    .ContinueWith(a =>
                        {
                            Tracker.TrackTaskResult(a, "Load Speakers",
                                () => { PopulateSpeakerTreeView(speakersTreeView, folderList); });
                        }
                    )
                    .ContinueWith(a =>
                    {
                        // Here a is the second stage's task; only the first inner exception is
                        // logged.
                        if (a.IsFaulted)
                            Tracker.Instance.TrackError("Populate Speakers", a.Exception.InnerException);
                        else if (treeViewPopulated && IsHandleCreated)
                        {
                            BeginInvoke(new Action(() =>
                            {
                                loadingUserControl1.Stop();
                                loadingUserControl1.Hide();
                                OnLoadingComplete?.Invoke(null, null);
                            }));

                            // Runs on the background thread after the UI work is posted, so the
                            // two may overlap.
                            var audioConfigurationService = new AudioConfigurationService();
                            audioConfigurationService.CleanUpConfiguration(audioConfiguration, folderList);

                            // Collects the device FQIDs seen in more than one folder.
                            var duplicates = duplicateSpeakersDictionary.Where(keyValue => keyValue.Value > 1)
                                .ToDictionary(p => p.Key, p => p.Value).Keys.ToList();

                            if (duplicates.Count() > 0)
                            {
                                if (IsHandleCreated)
                                    BeginInvoke(new Action(() =>
                                    {
                                        // With duplicates present, the tree is disabled and the
                                        // configuration is not saved. The dialog lists the item
                                        // name of each duplicate.
                                        speakersTreeView.Enabled = false;

                                        var message =
                                            "You have the same speaker(s) in multiple folders. Please remove any duplicated speakers and reload this page. \n";
                                        foreach (var duplicate in duplicates)
                                            message += "\n" +
                                                       Configuration.Instance.GetItem(duplicate).Name;

                                        MessageBox.Show(
                                            message,
                                            "Duplicate of speaker(s)",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }));
                            }
                            else
                            {
                                try
                                {
                                    audioConfigurationService.Save(audioConfiguration);
                                }
                                catch (Exception exception)
                                {
                                    // Only the concurrent-edit conflict, recognised by its message
                                    // text, produces a dialog, shown from this background thread.
                                    // Other save exceptions are ignored, and the state check still
                                    // runs.
                                    if (exception.Message.Contains(
                                        "A newer version of the custom setting exists on the server."))
                                    {
                                        MessageBox.Show(
                                            "There is someone else editing the configuration.\n" +
                                            "Please make sure you are the only one editing the configuration.",
                                            "Simultaneous usage",
                                            MessageBoxButtons.OK
                                        );
                                    }
                                }

                                try
                                {
                                    // Check all speakers state
                                    var deviceStateService = new DeviceStateService();
                                    // The query uses each registered speaker's map entry Id. The
                                    // CreateNode methods read that entry, so it is present for
                                    // each registered speaker.
                                    var fqids = new List<FQID>();
                                    foreach (var speakerID in SpeakerIdToNode.Keys)
                                        fqids.Add(
                                            audioConfiguration.FolderToAudioGroupMap[speakerID].Id
                                        );

                                    const DeviceStatus notResponding = DeviceStatus.NotResponding;

                                    deviceStateService.GetStatesForFqids(fqids)
                                        .Where(state => state.DeviceStatus == notResponding)
                                        .ToList()
                                        .ForEach(speaker =>
                                        {
                                            // For each not-responding speaker, a Disconnected
                                            // AudioException carrying Errors.NoConnection is
                                            // appended on the UI thread, and the node's ErrorType
                                            // is set.
                                            if (IsHandleCreated)
                                                BeginInvoke(new Action(() =>
                                                {
                                                    var exception = new Exception(Errors.NoConnection);

                                                    SpeakerIdToNode[speaker.Fqid.ObjectId].AudioGroup
                                                        .AudioExceptions.Add(
                                                            new AudioException
                                                            {
                                                                Error = ErrorTypes.Disconnected,
                                                                CaughtException = exception
                                                            }
                                                        );

                                                    SpeakerIdToNode[speaker.Fqid.ObjectId].ErrorType =
                                                        ErrorTypes.Disconnected;
                                                }));
                                        });
                                }
                                catch (Exception exception)
                                {
                                    Tracker.Instance.TrackError("Checking Device Status", exception);
                                }
                            }
                        }
                    });
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Only Enter acts. With text, it swaps to the list and fills it with every node whose text
        /// contains the query, ignoring case. Each item is tagged with its node and uses the node's
        /// image index. Enter with an empty box returns to the tree.
        /// </summary>
        private void SearchField_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    if (textBox1.Text.Length > 0)
                    {
                        speakersTreeView.Hide();
                        SearchListView.Show();
                        SearchListView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
                        SearchListView.Items.Clear();
                        foreach (var node in AllNodes)
                            if (node.Text.ToLower().Contains(textBox1.Text.ToLower()))
                            {
                                var item = new ListViewItem
                                {
                                    Tag = node,
                                    Text = node.Text,
                                    ImageIndex = node.ImageIndex
                                };

                                SearchListView.Items.Add(item);
                            }
                    }
                    else
                    {
                        SearchListView.Hide();
                        speakersTreeView.Show();
                        speakersTreeView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// The Clear button and the Search label swap visibility, depending on whether there is
        /// text.
        /// </summary>
        private void SearchField_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (textBox1.Text.Length > 0)
                {
                    ClearSearchButton.Visible = true;
                    SearchLabel.Visible = false;
                }
                else
                {
                    ClearSearchButton.Visible = false;
                    SearchLabel.Visible = true;
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void SearchListView_DoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so there is at most one selected item. Indexing 0 assumes one is
            // selected, and this handler has no try block.
            var listViewItem = SearchListView.SelectedItems[0];
            if (listViewItem != null)
            {
                var objectToShow = listViewItem.Tag as SpeakerTreeNode;
                SearchListView.Hide();
                speakersTreeView.Show();
                speakersTreeView.Height = Height - loadingUserControl1.Height - SearchTableLayout.Height;
                // Setting the TreeView's SelectedNode raises AfterSelect, which forwards to
                // OnNodeSelected.
                SelectedNode = objectToShow;
                textBox1.Text = string.Empty;
            }
        }

        /// <summary>
        /// Replaces both folder images with copies tinted by ImageManipulator.Colorize.
        /// </summary>
        private void SetUpIcons()
        {
            imageList1.Images[FolderClosedKey] = ImageManipulator.Colorize(
                imageList1.Images[FolderClosedKey],
                AudioThemeColors.FolderYellow
            );
            imageList1.Images[FolderOpenKey] = ImageManipulator.Colorize(
                imageList1.Images[FolderOpenKey],
                AudioThemeColors.FolderYellow
            );
        }

        private void SpeakerTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Only Folder nodes are affected.
                if (e.Node is SpeakerTreeNode tn && tn.NodeType == SpeakerTreeNode.Types.Folder)
                    tn.NodeImageKey = FolderClosedKey;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void SpeakerTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Expanding also assigns FolderClosedKey.
                if (e.Node is SpeakerTreeNode tn && tn.NodeType == SpeakerTreeNode.Types.Folder)
                    tn.NodeImageKey = FolderClosedKey;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void SpeakerTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Forwards with the TreeView as sender.
                OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void SpeakerTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Trigger management menu
                if (e.Button == MouseButtons.Right)
                {
                    // The selection is cleared first. A right-click on empty space then leaves
                    // nothing selected and raises no menu request.
                    SelectedNode = null;

                    var point = new Point(e.X, e.Y);

                    // GetNodeAt takes the event's client coordinates. Selecting the clicked node
                    // makes the context menu act on it and also raises AfterSelect.
                    SelectedNode = speakersTreeView.GetNodeAt(point) as SpeakerTreeNode;

                    if (SelectedNode != null) OnContextMenuRequested?.Invoke(sender, e);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

    }
}
