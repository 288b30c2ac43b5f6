/*
 * Loads speaker folders from the VideoOS platform configuration and shows them as a tree of
 * folders, zones and speakers, while keeping the audio configuration's FolderToAudioGroupMap in
 * step with that tree. SetAudioConfiguration must be called first; it stores the configuration and
 * starts RefreshSpeakerTreeViewAsync. The refresh finds the folders, sizes the progress bar, and
 * builds detached nodes through AddChildren, CreateZoneNode, CreateNodeInFolder and
 * CreateNodeInZone. It then prunes the map, attaches the root on the UI thread, checks for
 * duplicate speakers, saves, and queries device states. Searching matches text against AllNodes
 * and shows the hits in a list view that replaces the tree until a result is chosen or the search
 * is cleared.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.Speaker.Admin.Misc;
using CameraAssistantExtension.Speaker.Admin.Wizard;
using CameraAssistantExtension.Speaker.Admin.ZoneManager;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using CameraAssistantExtension.Speaker.Common.Config.Events;
using CameraAssistantExtension.Speaker.Common.Zone;
using CameraAssistantExtension.Speaker.Events;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using VideoOS.Platform;
using Configuration = VideoOS.Platform.Configuration;

namespace CameraAssistantExtension.Speaker.Admin.SpeakerTreeView
{
    public partial class SpeakerTreeView : UserControl
    {
        /// <summary>
        /// Set only by SetAudioConfiguration. Every node-building method reads or writes its
        /// FolderToAudioGroupMap, so it must be set before any of them runs.
        /// </summary>
        private AudioConfiguration audioConfiguration;
        /// <summary>
        /// FQIDs of speakers that CreateZoneNode has placed in a zone. AddChildren checks this list
        /// so that a zone member is not added a second time as a plain speaker. Nothing shown
        /// clears it, so it grows over the control's lifetime.
        /// </summary>
        private List<FQID> devicesAlreadyInZone = new List<FQID>();

        /// <summary>
        /// Counts how many folders each speaker device appears in during one build. Any count above
        /// 1 makes RefreshSpeakerTreeViewAsync report duplicates instead of saving.
        /// </summary>
        private Dictionary<FQID, int> duplicateSpeakersDictionary = new Dictionary<FQID, int>();

        public SpeakerTreeView()
        {
            InitializeComponent();
            // The tree is shown by default; the search list only replaces it after a search is run
            // with Enter.
            SearchListView.Hide();
            // Gives the tree the height left below the loading bar and the search row. OnResize
            // and the search handlers use the same formula.
            speakersTreeView.Height = this.Height - loadingUserControl1.Height - SearchTableLayout.Height;
        }

        /// <summary>
        /// Raised by PopulateSpeakerTreeView after every build, with the AudioConfiguration as
        /// sender.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;
        /// <summary>
        /// Raised only after a right-click has selected a node; the sender is the inner TreeView.
        /// </summary>
        public event MouseEventHandler OnContextMenuRequested;
        public event EventHandler OnLoadingComplete;
        public event TreeViewEventHandler OnNodeSelected;

        public TreeViewNodeImages TreeViewNodeImages { get; set; }
        public AudioGroupController AudioGroupController { get; set; }
        /// <summary>
        /// Every folder, zone and speaker node created during loading. This list, not the TreeView
        /// itself, is what the search scans.
        /// </summary>
        public List<SpeakerTreeNode> AllNodes { get; } = new List<SpeakerTreeNode>();
        /// <summary>
        /// Maps a speaker's ObjectId to the first node created for it. Later nodes for the same
        /// speaker do not replace it, so the device-state check marks only that first node.
        /// </summary>
        public Dictionary<Guid, SpeakerTreeNode> SpeakerIdToNode { get; set; } = new Dictionary<Guid, SpeakerTreeNode>();

        /// <summary>
        /// Casts the inner TreeView's selection. Setting it raises the TreeView's AfterSelect
        /// event, which is forwarded as OnNodeSelected.
        /// </summary>
        public SpeakerTreeNode SelectedNode
        {
            get => (SpeakerTreeNode) speakersTreeView.SelectedNode;
            set => speakersTreeView.SelectedNode = value;
        }

        /// <summary>
        /// The root node from the latest PopulateSpeakerTreeView call. It is set before the root is
        /// attached to the TreeView.
        /// </summary>
        public SpeakerTreeNode TopNode { get; private set; }

        /// <summary>
        /// Adds a speaker under a folder. The speaker is added to the parent folder's group and
        /// gets its own AudioGroup map entry keyed by the device ObjectId. The entry is created if
        /// missing; otherwise its name and parent are refreshed from the current configuration. Any
        /// exception is tracked and swallowed, so a failing device leaves no node behind.
        /// </summary>
        public void CreateNodeInFolder(SpeakerTreeNode parentNode, FQID fqid)
        {
            try
            {
                var configItem = Configuration.Instance.GetItem(fqid);
                var parentFqid = parentNode.AudioGroup.Id;
                var audioGroupService = new AudioGroupService();
                // The parent folder must already be in the map, which AddChildren ensures before
                // it loops over the folder's devices.
                audioGroupService.TryToAdd(audioConfiguration.FolderToAudioGroupMap[parentFqid.ObjectId], fqid);

                if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(fqid.ObjectId))
                {
                    var audioGroup = new AudioGroup
                    {
                        Name = configItem.Name,
                        Id = fqid,
                        Parent = parentNode.AudioGroup.Id.ObjectId
                    };

                    audioConfiguration.FolderToAudioGroupMap.Add(fqid.ObjectId, audioGroup);
                    // A new speaker entry also lists its own FQID as a member, so its group is
                    // never empty.
                    audioGroupService.TryToAdd(audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId], fqid);
                }
                else
                {
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Name = configItem.Name;
                    audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].Parent = parentNode.AudioGroup.Id.ObjectId;
                }

                var deviceNode = new SpeakerTreeNode(configItem.Name)
                {
                    NodeImageKey = (int) TreeViewNodeImages.Speaker,
                    AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                    NodeType = Types.Speaker,
                    ErrorType = ErrorTypes.Nothing
                };

                // Added to AllNodes before the tree insert, so a failing Invoke still leaves the
                // node searchable.
                AllNodes.Add(deviceNode);

                // Invoke runs the insert on the control's UI thread and waits for it to finish.
                speakersTreeView.Invoke((Action) (() => { parentNode.Nodes.Add(deviceNode); }));

                if (!SpeakerIdToNode.ContainsKey(configItem.FQID.ObjectId))
                {
                    SpeakerIdToNode.Add(configItem.FQID.ObjectId, deviceNode);
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Adds a speaker under a zone node. The speaker's map entry must already exist, otherwise
        /// the lookup throws and the exception is only tracked. When the speaker's ObjectId equals
        /// leaderId, its label is prefixed with "LEADER - ".
        /// </summary>
        public void CreateNodeInZone(SpeakerTreeNode parentNode, FQID fqid, Guid leaderId)
        {
            try
            {
                var configItem = Configuration.Instance.GetItem(fqid);

                if (configItem != null)
                {
                    var node = new SpeakerTreeNode(configItem.Name)
                    {
                        NodeImageKey = (int) TreeViewNodeImages.Speaker,
                        AudioGroup = audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId],
                        NodeType = Types.SpeakerInZone,
                        ErrorType = ErrorTypes.Nothing
                    };

                    if (node.AudioGroup.Id.ObjectId == leaderId)
                    {
                        // The leader label uses the AudioGroup name from the map rather than
                        // configItem.Name.
                        node.Text = "LEADER - " + node.AudioGroup.Name;
                    }

                    AllNodes.Add(node);
                    // Added directly, without Invoke. During loading the zone node is still
                    // detached, because AddChildren attaches folders only at the end.
                    parentNode.Nodes.Add(node);

                    if (!SpeakerIdToNode.ContainsKey(configItem.FQID.ObjectId))
                    {
                        SpeakerIdToNode.Add(configItem.FQID.ObjectId, node);
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Returns at once: the move is queued to the UI thread and does nothing when no window
        /// handle exists yet.
        /// </summary>
        public void MoveNode(SpeakerTreeNode oldParent, SpeakerTreeNode newParent, SpeakerTreeNode node)
        {
            if (IsHandleCreated)
            {
                BeginInvoke((Action) (() =>
                {
                    oldParent.Nodes.Remove(node);
                    newParent.Nodes.Add(node);
                }));
            }
        }

        /// <summary>
        /// The refresh is started without being awaited and handed to Track under a label, so this
        /// method returns before the tree has loaded. The try block only catches exceptions raised
        /// before the refresh's first await.
        /// </summary>
        public void SetAudioConfiguration(AudioConfiguration audioConfigurationIn)
        {
            try
            {
                audioConfiguration = audioConfigurationIn;
                // Runs before the refresh so the folder images are already tinted when nodes are
                // created.
                SetUpIcons();
                RefreshSpeakerTreeViewAsync().Track(Tracker.Instance, "Refresh Speaker Tree View");
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Whichever of the tree or the search list is visible takes the height left after the
        /// loading bar and the search row.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!SearchListView.Visible)
            {
                speakersTreeView.Height = this.Height - loadingUserControl1.Height - SearchTableLayout.Height;
            }
            else
            {
                SearchListView.Height = this.Height - loadingUserControl1.Height - SearchTableLayout.Height;
            }
        }

        /// <summary>
        /// For each direct folder child of root, clears that folder's SpeakerList and refills it
        /// with the plain speakers in its whole subtree. For example, folder A holding speaker s1
        /// and subfolder B holding s2 ends with [s1, s2].
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root)
        {
            foreach (SpeakerTreeNode node in root.Nodes)
            {
                if (node.NodeType == Types.Folder)
                {
                    node.AudioGroup.SpeakerList.Clear();
                    AddAllSpeakersDownwards(node, node.AudioGroup);
                }
            }
        }

        /// <summary>
        /// Adds the FQID of every Types.Speaker node under root, at any depth, to one shared
        /// audioGroup. Types.SpeakerInZone nodes are not counted.
        /// </summary>
        private void AddAllSpeakersDownwards(SpeakerTreeNode root, AudioGroup audioGroup)
        {
            root.Nodes.Cast<SpeakerTreeNode>().ToList().ForEach(node =>
            {
                if (node.NodeType == Types.Speaker)
                {
                    var audioGroupService = new AudioGroupService();
                    audioGroupService.TryToAdd(audioGroup, node.AudioGroup.Id);
                }
                else if (node.NodeType == Types.Folder)
                {
                    AddAllSpeakersDownwards(node, audioGroup);
                }
            });

            // For each folder child, this reruns the one-argument pass on root. That pass clears
            // and rebuilds the lists of root's folders, which gives every nested folder its own
            // aggregated list. The rebuild is repeated once per folder child.
            root.Nodes.Cast<SpeakerTreeNode>().Where(node => node.NodeType == Types.Folder).ToList()
                .ForEach(node => AddAllSpeakersDownwards(root));
        }

        /// <summary>
        /// Builds the detached node for one folder and recurses into its subfolders. Order inside a
        /// folder: the map entry, then the zone nodes, which fill devicesAlreadyInZone, then the
        /// subfolders, then the devices, skipping zone members. The finished node is attached to
        /// treeNode last.
        /// </summary>
        private void AddChildren(ref SpeakerTreeNode treeNode, Folder folder)
        {
            var configurationItem = (VideoOS.ConfigurationAPI.ConfigurationItem) folder.UserData;
            // The folder's configuration item carries a GUID in its first property. That GUID
            // identifies the metadata item whose FQID serves as the folder's AudioGroup id.
            Guid configItemFolderId = new Guid(configurationItem.Properties.FirstOrDefault()?.Value);
            var configItemFolder = Configuration.Instance.GetItem(configItemFolderId, Kind.Metadata);
            var folderFQID = configItemFolder.FQID;

            var audioGroup = new AudioGroup
            {
                Name = folder.Name,
                Id = folderFQID
            };

            // An entry that already exists is kept as it is, so saved zones and speaker lists
            // survive; the new audioGroup object is then not stored.
            if (!audioConfiguration.FolderToAudioGroupMap.ContainsKey(folderFQID.ObjectId))
            {
                audioConfiguration.FolderToAudioGroupMap.Add(folderFQID.ObjectId, audioGroup);
            }

            // Only set parent if node is not the root node
            if (treeNode.AudioGroup != null)
            {
                audioConfiguration.FolderToAudioGroupMap[audioGroup.Id.ObjectId].Parent = treeNode.AudioGroup.Id.ObjectId;
            }

            var currentNode = new SpeakerTreeNode(folder.Name)
            {
                ImageIndex = (int) TreeViewNodeImages.Folder,
                AudioGroup = audioConfiguration.FolderToAudioGroupMap[folderFQID.ObjectId],
                NodeType = Types.Folder
            };

            currentNode.AudioGroup.IsFolder = true;
            
            AllNodes.Add(currentNode);

            // Zones stored for this folder are rebuilt or removed before any device is placed, so
            // their speakers are known before the device loop.
            if (audioConfiguration.FolderToAudioGroupMap[folderFQID.ObjectId].ZoneList.Count > 0)
            {
                // A copy of the list is passed because CleanUpZone can remove zones from the
                // stored ZoneList while CreateZoneNode loops over them.
                CreateZoneNode(audioConfiguration.FolderToAudioGroupMap[folderFQID.ObjectId].ZoneList.ToList(), currentNode,
                    folderFQID, audioGroup);
            }

            foreach (var childFolder in folder.FolderList)
            {
                AddChildren(ref currentNode, childFolder);
            }

            foreach (var device in folder.DeviceList)
            {
                if (!duplicateSpeakersDictionary.ContainsKey((FQID) device.UserData))
                {
                    duplicateSpeakersDictionary.Add((FQID) device.UserData, 0);
                }

                // Counted for every device, zone members included. A speaker listed in folders X
                // and Y ends with a count of 2.
                duplicateSpeakersDictionary[(FQID) device.UserData]++;
                if (devicesAlreadyInZone.Where(id => id.ObjectId == ((FQID) device.UserData).ObjectId).Count() == 0)
                {
                    CreateNodeInFolder(currentNode, (FQID) device.UserData);
                    try
                    {
                        if (IsHandleCreated)
                        {
                            // Each device placed under the folder advances the loading bar by one.
                            // ObjectDisposedException means the control went away during loading
                            // and is ignored.
                            BeginInvoke((Action) (() => { loadingUserControl1.ObjectLoaded(); }));
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

            // The folder node is attached only after all its children exist, so the nodes are
            // built off the visible tree.
            treeNode.Nodes.Add(currentNode);
            try
            {
                if (IsHandleCreated)
                {
                    // One more progress tick for the folder itself. This matches
                    // CalculateNodeCount, which counts folders and devices.
                    BeginInvoke((Action) (() => { loadingUserControl1.ObjectLoaded(); }));
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }
        }

        /// <summary>
        /// Total number of progress steps: each folder plus its devices, recursively. One root
        /// folder with 3 devices and a subfolder with 2 devices gives 1 + 3 + (1 + 2) = 7.
        /// </summary>
        private int CalculateNodeCount(IEnumerable<Folder> root)
        {
            var numberOfItemsToLoad = root.Count();
            foreach (var rootFolder in root)
            {
                numberOfItemsToLoad += (rootFolder.DeviceList.Count());
                if (rootFolder.FolderList.Count() > 0)
                {
                    numberOfItemsToLoad += (CalculateNodeCount(rootFolder.FolderList.ToList()));
                }
            }

            return numberOfItemsToLoad;
        }

        /// <summary>
        /// Clearing the text fires SearchField_TextChanged, which hides the Clear button and shows
        /// the Search label again.
        /// </summary>
        private void ClearSearchButton_Click(object sender, EventArgs e)
        {
            SearchListView.Hide();
            speakersTreeView.Show();
            // The tree's height is set to the full control height here, unlike the other places,
            // which subtract the loading bar and the search row.
            speakersTreeView.Height = this.Height;
            textBox1.Text = string.Empty;
        }

        /// <summary>
        /// Builds the whole tree under a new root on the calling thread, then tidies the map. Only
        /// the final attach to the TreeView is queued to the UI thread. If no window handle exists,
        /// the root is never attached, but ConfigurationChangedByUser is still raised.
        /// </summary>
        private void PopulateSpeakerTreeView(TreeView treeView, IEnumerable<Folder> folderList)
        {
            try
            {
                var root = new SpeakerTreeNode("Zentrix speakers")
                {
                    NodeImageKey = (int) TreeViewNodeImages.Speaker,
                    NodeType = Types.Root
                };

                TopNode = root;

                foreach (var folder in folderList)
                {
                    AddChildren(ref root, folder);
                }

                // Iterates a copy so entries can be removed while looping. An entry is dropped
                // when its FQID no longer resolves to a configuration item, which covers deleted
                // folders and speakers.
                foreach (var keyValue in audioConfiguration.FolderToAudioGroupMap.ToList())
                {
                    if (Configuration.Instance.GetItem(keyValue.Value.Id) == null)
                    {
                        audioConfiguration.FolderToAudioGroupMap.Remove(keyValue.Key);
                    }
                }

                // Runs after pruning, so each folder's aggregated SpeakerList is built from the
                // nodes just created.
                AddAllSpeakersDownwards(root);

                if (IsHandleCreated)
                {
                    BeginInvoke((Action) (() =>
                    {
                        root.Expand();
                        treeView.Nodes.Add(root);
                        // Sorting happens after the root is added, so every level is ordered by
                        // node text.
                        treeView.Sort();
                    }));
                }

                ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Reconciles a stored zone with the speakers that still exist, in one of three outcomes.
        /// With 1 or 0 speakers left, the zone is deleted, removed from the folder's ZoneList, and
        /// null is returned. If speakers were lost and this folder owns the zone, it is recreated
        /// with the remaining speakers. Otherwise the zone is returned unchanged.
        /// </summary>
        private Zone CleanUpZone(List<FQID> speakersToKeep, Zone zone, SpeakerTreeNode folderNode, FQID fqid, AudioGroup audioGroup)
        {
            var zoneManager = new ZoneHandler();
            var zoneToReturn = zone;
            
            if (speakersToKeep.Count <= 1)
            {
                zone.SpeakerList = speakersToKeep;
                zoneManager.DeleteInvalidZone(zone);
                // Here fqid is the folder's FQID, so the folder's own SpeakerList is replaced by
                // the zone's leftover speakers.
                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].SpeakerList = speakersToKeep;
                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].ZoneList.Remove(zone);
                
                return null;
            }
            else if (speakersToKeep.Count != zone.SpeakerList.Count() && zone.Owner.ObjectId == folderNode.AudioGroup.Id.ObjectId)
            {
                zone.SpeakerList = speakersToKeep;
                // The call blocks on the asynchronous recreate. Name and volume are kept, and the
                // owner is copied afterwards.
                zoneToReturn = zoneManager.SetUpRecreatedZoneAsync(zone.SpeakerList, zone.Name, audioGroup,
                    audioConfiguration, zone.Volume).Result;
                zoneToReturn.Owner = zone.Owner;

                // Every stored zone in any group that shares a speaker with the remaining set is
                // replaced by the recreated zone. For example, zone [a, b, c] with c deleted
                // becomes [a, b], and any other stored zone containing a or b is swapped for it.
                foreach (var audioConfigGroup in audioConfiguration.FolderToAudioGroupMap.Values.ToList())
                {
                    foreach (var configZone in audioConfigGroup.ZoneList.ToList())
                    {
                        if (configZone.SpeakerList.Intersect(speakersToKeep).Any())
                        {
                            var indexOfOldZone = audioConfigGroup.ZoneList.IndexOf(configZone);
                            if (indexOfOldZone != -1)
                            {
                                audioConfigGroup.ZoneList[indexOfOldZone] = zoneToReturn;
                            }
                        }
                    }
                }
                
                return zoneToReturn;
            }

            return zoneToReturn;
        }

        /// <summary>
        /// Filters each zone down to speakers that still resolve in the configuration, then lets
        /// CleanUpZone fix the stored data. Nodes are created only for zones whose owner is this
        /// folder.
        /// </summary>
        private void CreateZoneNode(List<Zone> zoneList, SpeakerTreeNode folderNode, FQID fqid,
            AudioGroup audioGroup)
        {
            foreach (var zone in zoneList)
            {
                var speakersToKeep = new List<FQID>();
                zone.SpeakerList.ForEach(speakerFqid =>
                {
                    if (Configuration.Instance.GetItem(speakerFqid) != null)
                    {
                        speakersToKeep.Add(speakerFqid);
                    }
                });

                var newZone = CleanUpZone(speakersToKeep, zone, folderNode, fqid, audioGroup);
                
                if(newZone == null)
                {
                    continue;
                }
                
                if (newZone.Owner.ObjectId == folderNode.AudioGroup.Id.ObjectId)
                {
                    var zoneToCreate = new SpeakerTreeNode(newZone.Name)
                    {
                        NodeImageKey = (int) TreeViewNodeImages.SpeakerGroup,
                        AudioGroup = newZone,
                        NodeType = Types.Zone,
                    };

                    // Recorded before the count check, so these speakers are skipped as plain
                    // devices in AddChildren's device loop.
                    devicesAlreadyInZone.AddRange(newZone.SpeakerList);

                    // Holds whenever CleanUpZone returned a zone, since it returns null when one
                    // or no speakers remain.
                    if (speakersToKeep.Count > 1)
                    {
                        folderNode.Nodes.Add(zoneToCreate);
                        if (IsHandleCreated)
                        {
                            BeginInvoke((Action) (() => { loadingUserControl1.ObjectLoaded(); }));
                        }

                        foreach (var speaker in speakersToKeep)
                        {
                            CreateNodeInZone(zoneToCreate, speaker, newZone.Leader.ObjectId);
                        }

                        AllNodes.Add(zoneToCreate);
                    }
                }
            }
        }

        /// <summary>
        /// The steps run in order: find speaker folders, count them for the progress bar, build the
        /// tree, show the intro, and finish loading. After that, either report duplicates or save
        /// and check device states. Everything after the await runs on whatever context the await
        /// resumes on.
        /// </summary>
        private async Task RefreshSpeakerTreeViewAsync()
        {
            var audioConfigurationService = new AudioConfigurationService();

            var speakerFinder = new DeviceTreeFinder(Kind.Speaker, false);

            var folderList = (await speakerFinder.FindAllAsync()).ToList();

            // The count must come before Init so the progress bar's total matches the ticks sent
            // while the tree is built.
            int nodesToLoad = CalculateNodeCount(folderList);
            
            loadingUserControl1.Init(nodesToLoad);

            loadingUserControl1.Start();
            PopulateSpeakerTreeView(speakersTreeView, folderList);

            ShowIntroductionWizard();
            Enabled = false;
            Enabled = true;

            loadingUserControl1.Stop();
            loadingUserControl1.Hide();

            OnLoadingComplete?.Invoke(null, null);

            // Speakers counted in more than one folder. Their presence disables the tree and skips
            // both the save and the device-state check.
            var duplicates = duplicateSpeakersDictionary
                .Where(keyValue => keyValue.Value > 1)
                .ToDictionary(p => p.Key, p => p.Value).Keys.ToList();

            if (duplicates.Count() > 0)
            {
                speakersTreeView.Enabled = false;
                var errorMessage =
                    "You have the same speaker(s) in multiple folders. Please remove any duplicated speakers and reload this page. \n";
                foreach (var id in duplicates)
                {
                    // The listed names come from the current configuration, not from the tree
                    // nodes.
                    errorMessage += "\n" + Configuration.Instance.GetItem(id).Name;
                }

                MessageBox.Show(errorMessage, "Duplicate of speaker(s)", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                try
                {
                    audioConfigurationService.Save(audioConfiguration);
                }
                catch (Exception ex)
                {
                    // Only a failed save whose message contains this exact text is shown to the
                    // user. Other save exceptions are swallowed silently.
                    if (ex.Message.Contains("A newer version of the custom setting exists on the server."))
                    {
                        System.Windows.Forms.MessageBox.Show(
                            "There is someone else editing the configuration.\nPlease make sure you are the only one editing the configuration.",
                            "Simultaneous usage",
                            MessageBoxButtons.OK
                        );
                    }
                }

                // Started without being awaited, so loading completes before device states arrive.
                UpdateDeviceStatesAsync().Track(Tracker.Instance, "Checking Device Status");
            }
        }

        /// <summary>
        /// Collects the FQIDs of speakers that have both a node and a map entry, queries their
        /// states on a worker thread, and marks each one that is not responding or disabled as
        /// Disconnected. The error is recorded both on the node and in its AudioGroup's
        /// AudioExceptions.
        /// </summary>
        private async Task UpdateDeviceStatesAsync()
        {
            var deviceStateService = new DeviceStateService();

            var speakersFqids = new List<FQID>();
            foreach (var guid in SpeakerIdToNode.Keys)
            {
                if (audioConfiguration.FolderToAudioGroupMap.ContainsKey(guid))
                {
                    speakersFqids.Add(audioConfiguration.FolderToAudioGroupMap[guid].Id);
                }
            }

            var notResponding = DeviceStatus.NotResponding;
            var fqidStates = await Task.Run(() => deviceStateService.GetStatesForFqids(speakersFqids));

            fqidStates.Where(state => state.DeviceStatus == notResponding || state.IsDisabled).ToList().ForEach(
                speaker =>
                {
                    var ex = new Exception(Errors.NoConnection);

                    SpeakerIdToNode[speaker.Fqid.ObjectId].AudioGroup.AudioExceptions.Add(new AudioException
                    {
                        Error = ErrorTypes.Disconnected, CaughtException = ex
                    });

                    SpeakerIdToNode[speaker.Fqid.ObjectId].ErrorType = ErrorTypes.Disconnected;
                });
        }
  
        /// <summary>
        /// When the user setting asks for the introduction, the wizard window is created on the UI
        /// thread and the tracking event is sent when it closes. Otherwise the event is sent right
        /// away. Any failure is tracked as an error.
        /// </summary>
        private void ShowIntroductionWizard()
        {
            try
            {
                var userService = new XProtectUserService();
                var userSettingService = new SpeakerManagerUserSettingService(userService.GetUserId());
                var userSetting = userSettingService.GetUserSettings();

                if (userSetting.ShowIntroduction)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        var introductionWizard = new IntroductionWizard
                        {
                            Title = "Speaker manager introduction",
                            ResizeMode = System.Windows.ResizeMode.NoResize,
                            Icon = Resources.Optimizer_16x16.ToBitmapImage()
                        };

                        introductionWizard.Closed += (s, e) =>
                        {
                            SendIntroTrackingEvent();
                        };
                        introductionWizard.Show();
                    }));
                }
                else
                {
                    SendIntroTrackingEvent();
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Error Show SpeakerIntro", e);
            }
        }

        /// <summary>
        /// Reads the user settings again at send time, so ShownAllIntroPages reflects any change
        /// saved after ShowIntroductionWizard first read them.
        /// </summary>
        private void SendIntroTrackingEvent()
        {
            var userService = new XProtectUserService();
            var userId = userService.GetUserId();
            var userSettingService = new SpeakerManagerUserSettingService(userId);
            var userSetting = userSettingService.GetUserSettings();

            Dictionary<string, string> customData = new Dictionary<string, string>();
            customData.Add("XProtectUserId2", userId);
            customData.Add("ShownAllIntroPages", userSetting.ShownAllIntroPages.ToString());


            Tracker.Instance.TrackEvent("Speaker Manager Intro", customData);
        }

        private void SearchField_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Search runs only on Enter; typing alone just toggles the Clear button in
                // SearchField_TextChanged.
                if (e.KeyCode == Keys.Return)
                {
                    if (textBox1.Text.Length > 0)
                    {
                        speakersTreeView.Hide();
                        SearchListView.Show();
                        SearchListView.Height =
                            this.Height - loadingUserControl1.Height - SearchTableLayout.Height;
                        SearchListView.Items.Clear();

                        foreach (var node in AllNodes)
                        {
                            // Case-insensitive substring match on the node text, covering folders,
                            // zones and speakers alike. Typing "lob" matches a node named "Lobby".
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
                    }
                    else
                    {
                        SearchListView.Hide();
                        speakersTreeView.Show();
                        speakersTreeView.Height = this.Height - loadingUserControl1.Height -
                                                  SearchTableLayout.Height;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The Clear button and the Search label share the search row: one is shown while text is
        /// present, the other when the box is empty.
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
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Returns to the tree and selects the chosen node, which raises OnNodeSelected through
        /// AfterSelect. Clearing the text then resets the Search label.
        /// </summary>
        private void SearchListView_DoubleClick(object sender, EventArgs e)
        {
            var selectedItem = SearchListView.SelectedItems[0];

            if (selectedItem != null)
            {
                var node = selectedItem.Tag as SpeakerTreeNode;
                SearchListView.Hide();
                speakersTreeView.Show();
                speakersTreeView.Height = this.Height - loadingUserControl1.Height - SearchTableLayout.Height;

                SelectedNode = node;
                textBox1.Text = string.Empty;
            }
        }

        /// <summary>
        /// Tints the two folder images in place with the folder colour. The enum values are used as
        /// indices into imageList1.
        /// </summary>
        private void SetUpIcons()
        {
            imageList1.Images[(int) TreeViewNodeImages.Folder] = ImageManipulator.Colorize(
                imageList1.Images[(int) TreeViewNodeImages.Folder],
                AudioThemeColors.FolderYellow
            );
            imageList1.Images[(int) TreeViewNodeImages.FolderExpanded] = ImageManipulator.Colorize(
                imageList1.Images[(int) TreeViewNodeImages.FolderExpanded],
                AudioThemeColors.FolderYellow
            );
        }

        /// <summary>
        /// Sets a collapsed folder node's image key back to the Folder image; other node types are
        /// left alone.
        /// </summary>
        private void SpeakerTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is SpeakerTreeNode node && node.NodeType == Types.Folder)
                {
                    node.NodeImageKey = (int) TreeViewNodeImages.Folder;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Also sets the Folder image key, the same value as on collapse.
        /// </summary>
        private void SpeakerTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is SpeakerTreeNode node && node.NodeType == Types.Folder)
                {
                    node.NodeImageKey = (int) TreeViewNodeImages.Folder;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// A right-click selects the node under the cursor and only then asks for a context menu.
        /// Clearing first means a click on empty space leaves nothing selected and raises no menu
        /// request.
        /// </summary>
        private void SpeakerTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    SelectedNode = null;
                    var point = new Point(e.X, e.Y);
                    // GetNodeAt uses the mouse coordinates from the event, which are relative to
                    // the inner TreeView.
                    SelectedNode = speakersTreeView.GetNodeAt(point) as SpeakerTreeNode;

                    if (SelectedNode != null)
                    {
                        OnContextMenuRequested?.Invoke(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
