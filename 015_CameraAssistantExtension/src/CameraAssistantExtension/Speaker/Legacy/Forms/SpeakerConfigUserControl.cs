/*
 * Shows a tree of folders, speakers and zones on the left and, on the right, a loader image, an
 * error panel, an empty label or the audio control of the selected node. The constructor loads the
 * audio configuration, offering to replace it with an empty one if loading fails. It then passes
 * the configuration and the shared audio group controller to the tree and saves. Selecting a node
 * registers its audio group with the controller, loads it asynchronously, and adds or reuses the
 * node's control through BeginInvoke. Errors raised by the controller are stored in the
 * configuration and turned into node error types. A system configuration message only marks the
 * view dirty; the rebuild happens later through RefreshView.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Base;
using CameraAssistantExtension.Speaker.Common.Config;
using CameraAssistantExtension.Speaker.Common.UI;
using CameraAssistantExtension.Speaker.Common.Wizard;
using CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
namespace CameraAssistantExtension.Speaker.Legacy.Forms
{
    /// <summary>
    /// Main user control
    /// </summary>
    internal partial class SpeakerConfigUserControl : UserControl
    {
        /// <summary>
        /// Raised before either settings dialog opens, after the global list manager closes, and
        /// when any node's audio control reports a change. The sender is the configuration or the
        /// control that raised it.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;
        /// <summary>
        /// Raised only by the mode link, and the request it carries is always
        /// AudioManagementMode.Legacy.
        /// </summary>
        internal event EventHandler<AudioManagementModeRequestArgs> OnAudioManagementModeRequest;

        /// <summary>
        /// Token returned by RegisterReceiver. It is kept so that Dispose can unregister the same
        /// receiver.
        /// </summary>
        private object configurationChangedReceiver;

        public AudioConfiguration AudioConfiguration { get; set; }
        /// <summary>
        /// Loads and saves the configuration. RefreshView and the Ctrl+F5 reset both replace
        /// AudioConfiguration but keep using this one service.
        /// </summary>
        private AudioConfigurationService audioConfigurationService = new AudioConfigurationService();
        /// <summary>
        /// One controller for the lifetime of the control. RefreshView hands this same instance to
        /// each new tree, so registered groups and the error subscription carry over.
        /// </summary>
        private AudioGroupController audioGroupController = new AudioGroupController();
        /// <summary>
        /// Set by the system configuration handler and cleared near the end of RefreshView. If
        /// RefreshView throws before it clears the flag, the next time the control becomes visible
        /// it tries again.
        /// </summary>
        private bool configurationDirty = false;

        public SpeakerConfigUserControl()
        {
            InitializeComponent();
            // Paired with RemoveApplicationEventListener in Dispose(true). Without that pairing
            // the platform would keep calling a disposed control.
            AddApplicationEventListener();

            // A configuration change that arrives while the control is hidden is applied only when
            // the control is shown again, not at the moment it arrives.
            this.VisibleChanged += (o, e) =>
            {
                if (this.Visible && configurationDirty)
                {
                    RefreshView();
                }
            };

            // The loader stays hidden until a node selection starts loading its audio group.
            this.loaderAudioGroup.Hide();
            
            // If the load fails, answering Yes stores an empty folder map over the saved
            // configuration. Answering No rethrows, so the constructor fails and no control is
            // created.
            try
            {
                this.AudioConfiguration = this.audioConfigurationService.Load();
            }
            catch (Exception)
            {
                DialogResult result = MessageBox.Show(Resources.SpeakerConfigErrorMessage, Resources.SpeakerConfigErrorCaption, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    this.AudioConfiguration = new AudioConfiguration() { FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup>() };
                    this.audioConfigurationService.Save(this.AudioConfiguration);
                }
                else
                {
                    throw;
                }
            }

            // Each error the controller raises is recorded in the matching audio group, then
            // either shown as a notification or used to mark the tree node.
            this.audioGroupController.OnErrorOccurred += this.SelectedAudioGroup_OnErrorOccurred;

            this.speakerTreeView.OnLoadingComplete += this.SpeakerTreeView_LoadingComplete;
            this.speakerTreeView.AudioGroupController = this.audioGroupController;
            this.speakerTreeView.SetAudioConfiguration(this.AudioConfiguration);
            // Saves straight after the tree receives the configuration. A save conflict is
            // reported inside SaveAudioConfiguration and is not thrown here.
            this.SaveAudioConfiguration();
            
            // The error panel passes the failing node as the sender. Any other sender is ignored.
            this.errorUserControl1.RefreshClicked += (o, e) =>
            {
                if (o is SpeakerTreeNode speakerTreeNode)
                {
                    this.RefreshNodeClick(speakerTreeNode);
                }
            };

            // Colorize toolstrip buttons
            foreach (ToolStripItem item in toolStrip.Items)
            {
                // Items without an image are skipped, so Colorize never receives a null image.
                if (item is ToolStripButton button && button.Image != null)
                {
                    button.Image = ImageManipulator.Colorize(button.Image, AudioThemeColors.NormalButtonState);
                }
            }

            // Forces the mode row to be enabled and visible, whatever the layout resources set.
            tableLayoutPanel2.Enabled = true;
            tableLayoutPanel2.Visible = true;
            ModeChangeLinkLabel.LinkClicked += this.ModeChangeLinkLabel_LinkClicked;
            
            this.Dock = DockStyle.Fill;
            // The toolbar refresh button and Ctrl+R (in ProcessCmdKey) both lead to RefreshView.
            RefreshButton.Click += (s, ee) => RefreshView();

            IntroButton.Click += (s, ee) => { WizardHelper.ShowIntroWizardWindow(true); };
        }


        /// <summary>
        /// Rebuilds the tree from a freshly loaded configuration. The refresh and global list
        /// buttons stay disabled until the new tree raises OnLoadingComplete. The old tree is
        /// disposed and replaced by a new one that gets the same controller and handlers.
        /// </summary>
        [Localizable(false)]
        public void RefreshView()
        {
            try
            {
                this.RefreshButton.Enabled = false;
                this.ManageGlobalList.Enabled = false;

                // The count is taken before the reload for telemetry. For example, 4 groups before
                // and 6 after are sent as SpeakerCountBefore=4 and SpeakerCountAfter=6.
                int countBefore = this.AudioConfiguration.FolderToAudioGroupMap.Count;
                this.AudioConfiguration = this.audioConfigurationService.Load();
                // Removing and then adding keeps exactly one subscription. Removing a handler that
                // is not attached does nothing, and using += alone would attach it twice and
                // record each error twice.
                this.audioGroupController.OnErrorOccurred -= this.SelectedAudioGroup_OnErrorOccurred;
                this.audioGroupController.OnErrorOccurred += this.SelectedAudioGroup_OnErrorOccurred;

                // Node controls are children of Panel2, not of the tree. They outlive the disposed
                // tree and would stay on screen unless hidden here.
                foreach (SpeakerTreeNode speakerTreeNode in this.speakerTreeView.AllNodes)
                {
                    speakerTreeNode.AudioUserControl?.Hide();
                }

                this.speakerTreeView.SelectedNode = null;
                this.speakerTreeView.Dispose();

                // The new tree gets the two handlers set up in InitializeComponent plus
                // OnLoadingComplete. Without OnLoadingComplete the buttons disabled above would
                // never be enabled again.
                this.speakerTreeView = new Legacy.SpeakerTreeView.SpeakerTreeView() { AudioGroupController = this.audioGroupController };
                this.speakerTreeView.OnContextMenuRequested += this.SpeakerTreeView_OnContextMenuRequested;
                this.speakerTreeView.OnLoadingComplete += this.SpeakerTreeView_LoadingComplete;
                this.speakerTreeView.OnNodeSelected += this.SpeakerTreeView_AfterSelect;

                // Clearing Panel1 removes the disposed tree before the new one is docked in its
                // place.
                this.splitContainer1.Panel1.Controls.Clear();
                this.splitContainer1.Panel1.Controls.Add(this.speakerTreeView);
                this.speakerTreeView.Dock = DockStyle.Fill;
                this.speakerTreeView.SetAudioConfiguration(this.AudioConfiguration);

                configurationDirty = false;

                int countAfter = this.AudioConfiguration.FolderToAudioGroupMap.Count;
                Dictionary<string, double> measures = new Dictionary<string, double>() { { "SpeakerCountBefore", countBefore }, { "SpeakerCountAfter", countAfter } };
                Tracker.Instance.TrackEvent("Refreshed Speaker Tree", new Dictionary<string, string>(), measures);
            }
            catch (Exception ex)
            {
                // Failures are only tracked. The buttons and the dirty flag keep whatever state
                // they had when the failure happened.
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Ctrl+R refreshes the view. Ctrl+F5, after the user confirms, resets the configuration to
        /// an empty folder map, replaces the current user's settings with defaults, sets
        /// ShownAudioManagementModePrompt to false and saves. Returning true marks the key as
        /// handled. If the user answers No, the key goes to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            try
            {
                if (keyData == (Keys.Control | Keys.R))
                {
                    this.RefreshView();
                    return true;
                }
                
                if(keyData == (Keys.Control | Keys.F5))
                {
                    DialogResult result = MessageBox.Show(Resources.SpeakerDeleteConfigMessage, Resources.SpeakerDeleteConfigCaption, MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        this.AudioConfiguration = new AudioConfiguration() { FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup>() };

                        // The settings service is created for the current user's id, so only that
                        // user's settings are replaced with a new UserSettings.
                        SpeakerManagerUserSettingService speakerManagerUserSettingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
                        speakerManagerUserSettingService.SetUserSettings(new UserSettings());

                        var svc = new CommonAudioConfigurationService();
                        svc.ShownAudioManagementModePrompt = false;

                        // Only the new empty configuration is saved here. The tree is not given it
                        // and keeps showing the old nodes until RefreshView runs.
                        this.SaveAudioConfiguration();

                        return true;
                    }
                }


                return base.ProcessCmdKey(ref msg, keyData);
            }
            catch(MilestoneItemStoreServiceException ex)
            {
                Log.Error("Error when resetting configuration", ex);
                return false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return false;
            }
        }

        #region context menu speaker node
        /// <summary>
        /// Builds a new menu on every right-click, with a single Settings item. The selected node
        /// is captured when the menu opens, so the click acts on that node even if the selection
        /// changes meanwhile. For the root, the global SettingsForm opens and the configuration is
        /// saved afterwards. Other nodes open the group settings form and nothing is saved here.
        /// </summary>
        private void SpeakerTreeView_OnContextMenuRequested(object sender, MouseEventArgs e)
        {
            try
            {
                ContextMenuStrip rightClickMenu = new ContextMenuStrip();
                SpeakerTreeNode speakerTreeNode = this.speakerTreeView.SelectedNode;

                ToolStripItem settings = rightClickMenu.Items.Add(Resources.SpeakerMenuItemSettings);
                settings.Click += (o, args) =>
                {
                    if (speakerTreeNode.NodeType == Types.Root)
                    {
                        // ConfigurationChangedByUser is raised before the dialog opens, not after
                        // it closes.
                        this.ConfigurationChangedByUser?.Invoke(this.AudioConfiguration, EventArgs.Empty);
                        SettingsForm formSettings = new SettingsForm();
                        formSettings.Init(this.AudioConfiguration);
                        formSettings.ShowDialog();

                        this.SaveAudioConfiguration();
                    }
                    else
                    {
                        this.ConfigurationChangedByUser?.Invoke(this.AudioConfiguration, EventArgs.Empty);
                        SettingsFormAudioGroup formSettingsAudioGroup = new SettingsFormAudioGroup();
                        formSettingsAudioGroup.Init(speakerTreeNode.AudioGroup, this.AudioConfiguration);
                        formSettingsAudioGroup.ShowDialog();
                    }
                };

                this.speakerTreeView.SelectedNode = this.speakerTreeView.SelectedNode;
                // The coordinates come from the tree's mouse event, so the menu opens at the
                // cursor relative to the tree.
                rightClickMenu.Show(speakerTreeView, new System.Drawing.Point(e.X, e.Y));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion

        #region Events for speaker node handling
        /// <summary>
        /// Set the user control for the selected node and handle loading
        /// </summary>
        /// <param name="sender">control that was calling the event</param>
        /// <param name="e">event arguments</param>
        private void SpeakerTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The loader is shown and the error panel hidden first, so every branch below must
            // hide the loader again itself. In the asynchronous branches the loader is hidden only
            // if the setup task completes without fault. The hide is queued through BeginInvoke
            // because the continuation may run off the UI thread.
            try
            {
                this.loaderAudioGroup.Show();
                this.loaderAudioGroup.BringToFront();
                this.errorUserControl1.Hide();

                TreeNode node = e.Node;

                if (node is SpeakerTreeNode deviceNode)
                {
                    // Only folders with no child nodes stop here with the no-speakers message.
                    // Speakers and zones without children still go on to the switch.
                    if (deviceNode.Nodes.Count == 0 && deviceNode.NodeType == Types.Folder)
                    {
                        this.errorUserControl1.Show();
                        this.errorUserControl1.BringToFront();
                        this.errorUserControl1.SetErrorMessage(Resources.NoSpeakersMessage, Resources.NoSpeakersCaption);
                        this.loaderAudioGroup.Hide();
                        return;
                    }

                    switch (deviceNode.NodeType)
                    {
                        case Types.Folder:
                            // The IsHandleCreated check guards BeginInvoke, which throws if the
                            // window handle does not exist yet. Without a handle the loader is
                            // simply not hidden.
                            this.SetUpAudioGroupAsync(deviceNode).ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    Tracker.Instance.TrackError("Set Up Audio Group Control For Folder", t.Exception?.InnerException);
                                }
                                else
                                {
                                    if (this.IsHandleCreated)
                                    {
                                        this.BeginInvoke(new Action(() =>
                                        {
                                            this.loaderAudioGroup.Hide();
                                        }));
                                    }
                                }
                            });
                            break;
                        case Types.Speaker:
                            // A speaker with any error shows the error panel for that node instead
                            // of loading audio. The node's own control is hidden and sent back so
                            // it does not cover the panel.
                            if (deviceNode.ErrorType == ErrorTypes.Nothing)
                            {
                                this.SetUpAudioGroupAsync(deviceNode).ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        Tracker.Instance.TrackError("Set Up Audio Group Control For Speaker", t.Exception?.InnerException);
                                    }
                                    else
                                    {
                                        if (this.IsHandleCreated)
                                        {
                                            this.BeginInvoke(new Action(() =>
                                            {
                                                this.loaderAudioGroup.Hide();
                                            }));
                                        }
                                    }
                                });
                            }
                            else
                            {
                                this.errorUserControl1.Show();
                                this.errorUserControl1.BringToFront();
                                this.errorUserControl1.SetNewNode(deviceNode);

                                deviceNode.AudioUserControl?.Hide();
                                deviceNode.AudioUserControl?.SendToBack();
                                this.loaderAudioGroup.Hide();
                            }
                            break;
                        // Same as the speaker case, except that after a successful load the node's
                        // control also gets the notice that the speaker belongs to a zone.
                        case Types.SpeakerInZone:
                            if(deviceNode.ErrorType == ErrorTypes.Nothing)
                            {
                                this.SetUpAudioGroupAsync(deviceNode).ContinueWith(t => {
                                    if (t.IsFaulted)
                                    {
                                        Tracker.Instance.TrackError("Set Up Audio Group Control For Speaker In Zone", t.Exception?.InnerException);
                                    }
                                    else
                                    {
                                        if (this.IsHandleCreated)
                                        {
                                            this.BeginInvoke(new Action(() =>
                                            {
                                                this.loaderAudioGroup.Hide();
                                                deviceNode.AudioUserControl?.SetNoticeMessage(Resources.SpeakerIsPartOfZone);
                                            }));
                                        }
                                    }
                                });
                            }
                            else
                            {
                                this.errorUserControl1.Show();
                                this.errorUserControl1.BringToFront();
                                this.errorUserControl1.SetNewNode(deviceNode);
                                this.loaderAudioGroup.Hide();
                            }
                            break;
                        case Types.Zone:
                            this.SetUpAudioGroupAsync(deviceNode).ContinueWith(t =>
                            {
                                if(t.IsFaulted)
                                {
                                    Tracker.Instance.TrackError("Set Up Audio Group Control For Zone", t.Exception?.InnerException);
                                }
                                else
                                {
                                    if (this.IsHandleCreated)
                                    {
                                        this.BeginInvoke(new Action(() =>
                                        {
                                            this.loaderAudioGroup.Hide();
                                        }));
                                    }
                                }
                            });
                            break;
                        // Node types not handled above show the empty label instead of an audio
                        // control.
                        default:
                            this.EmptyLabel.Show();
                            this.EmptyLabel.BringToFront();
                            this.loaderAudioGroup.Hide();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Click 'Refresh' in speaker node. Set up audio configuration, prepare or initialize user control for node
        /// </summary>
        /// <param name="deviceNode">the selected node</param>
        private void RefreshNodeClick(SpeakerTreeNode deviceNode)
        {
            // The loader is queued on the UI thread, while the node's warnings and error type are
            // cleared right away. The group is then registered again and its current volume
            // requested. When that request succeeds, the zone icon may be reset and the node is
            // selected again so that the selection handler rebuilds the right pane.
            try
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.loaderAudioGroup.Show();
                    this.loaderAudioGroup.BringToFront();
                    deviceNode.AudioUserControl?.SendToBack();
                    deviceNode.AudioUserControl?.Hide();
                }));
                //reset warnings
                deviceNode.AudioGroup.AudioExceptions.Clear();
                deviceNode.ErrorType = ErrorTypes.Nothing;
                this.audioGroupController.RegisterAudioGroup(deviceNode.AudioGroup);

                this.audioGroupController.GetCurrentVolumeAsync(deviceNode.AudioGroup).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Tracker.Instance.TrackError("Refresh Node", t.Exception.InnerException);
                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (deviceNode.Parent is SpeakerTreeNode parent && parent.NodeType == Types.Zone)
                            {
                                List<ErrorTypes> errorTypes = new List<ErrorTypes>();
                                foreach (SpeakerTreeNode treeNode in parent.Nodes)
                                {
                                    errorTypes.Add(treeNode.ErrorType);
                                }
                                // The zone icon is reset to image index 3 only when every child
                                // has no error. For example, children [Nothing, Disconnected]
                                // leave the icon unchanged, and [Nothing, Nothing] switch it. An
                                // empty child list also passes.
                                if (errorTypes.TrueForAll(e => e == ErrorTypes.Nothing)) 
                                {
                                    parent.ImageIndex = 3;
                                    parent.SelectedImageIndex = 3;
                                }
                        
                            }

                            // Clearing the selection before setting it again makes the assignment
                            // a real change, so the node's selection handling runs again.
                            if (ReferenceEquals(this.speakerTreeView.SelectedNode, deviceNode))
                            {
                                this.speakerTreeView.SelectedNode = null;
                                this.speakerTreeView.SelectedNode = deviceNode;
                            }
                        }));
                    }
                });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Repaint speaker node so it indicates a warning
        /// </summary>
        /// <param name="sender">Error information</param>
        /// <param name="e">event arguments</param>
        private void SelectedAudioGroup_OnErrorOccurred(object sender, EventArgs e)
        {
            // The sender is the AudioException, and its speaker's ObjectId is the key into
            // FolderToAudioGroupMap. A minor error only produces a notification. Any other error
            // is classified by its message into Disconnected, AccessDenied or Error and applied to
            // the matching tree node on the UI thread. Errors for speakers missing from the map
            // are only logged.
            try
            {
                AudioException audioException = sender as AudioException;
                if (this.AudioConfiguration.FolderToAudioGroupMap.ContainsKey(audioException.SpeakerFqid.ObjectId))
                {
                    this.AudioConfiguration.FolderToAudioGroupMap[audioException.SpeakerFqid.ObjectId].AudioExceptions.Add(audioException);
                    ErrorTypes errorType = ErrorTypes.Nothing;

                    // Minor errors leave the node's error type unchanged, so the node stays
                    // selectable as normal.
                    if (audioException.IsMinor)
                    {
                        this.HandleError(sender, e);
                    }
                    else
                    {
                        // Matching uses exact message equality. Any other wording, including a
                        // small difference, becomes ErrorTypes.Error.
                        if (audioException.CaughtException.Message == AudioErrors.NoConnection)
                        {
                            errorType = ErrorTypes.Disconnected;
                        }
                        else if (audioException.CaughtException.Message == AudioErrors.AccessDenied)
                        {
                            errorType = ErrorTypes.AccessDenied;
                        }
                        else { errorType = ErrorTypes.Error; }

                        // Without a handle the exception is still stored in the configuration, but
                        // the tree node is not marked.
                        if (this.IsHandleCreated)
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                // If the node is currently selected, it is reselected so that the
                                // selection handler shows the error panel for the new error type.
                                if (this.speakerTreeView.TryGetSpeakerNode(audioException.SpeakerFqid, out SpeakerTreeNode speakerNode)) 
                                { 
                                    speakerNode.ErrorType = errorType;
                                    if (ReferenceEquals(this.speakerTreeView.SelectedNode, speakerNode))
                                    {
                                        this.speakerTreeView.SelectedNode = null;
                                        this.speakerTreeView.SelectedNode = speakerNode;
                                    }
                                }
                            }));
                        }
                    }
                }
                else
                {
                    Log.Error("Speaker no longer available in audioconfiguration: " + string.Format("{0}", audioException.SpeakerFqid.ObjectId));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Notify the user of a less critical issue
        /// </summary>
        /// <param name="sender">Error information</param>
        /// <param name="e">event arguments</param>
        private void HandleError(object sender, EventArgs e)
        {
            // Builds the notification text on the UI thread as the device name, a colon and the
            // exception message. For example, a device named Lobby with message Timeout gives
            // "Lobby: Timeout".
            try
            {
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        AudioException audioException = sender as AudioException;
                        FQID fqid = audioException.SpeakerFqid;
                        Item device = Configuration.Instance.GetItem(fqid);
                        string text = device.Name + ": " + audioException.CaughtException.Message;
                        this.SendNotification(text);
                    }));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion

        /// <summary>
        /// The list combines every group in the folder map with the ZoneList of each top-level tree
        /// node's group, and duplicates are not removed. ConfigurationChangedByUser is raised after
        /// the dialog closes; nothing is saved here.
        /// </summary>
        private void ManageGlobalList_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Opened Global Speaker List Manager");

                List<AudioGroup> globalList = new List<AudioGroup>();

                if (this.AudioConfiguration?.FolderToAudioGroupMap?.Values != null)
                {
                    globalList.AddRange(this.AudioConfiguration.FolderToAudioGroupMap.Values);
                }

                if (this.speakerTreeView?.TopNode?.Nodes != null)
                {
                    foreach (SpeakerTreeNode item in this.speakerTreeView.TopNode.Nodes)
                    {
                        globalList.AddRange(item.AudioGroup.ZoneList);
                    }
                }

                SidePanelGlobalListManagerForm manager = new SidePanelGlobalListManagerForm(globalList);
                manager.StartPosition = FormStartPosition.CenterParent;
                manager.ShowDialog();

                this.ConfigurationChangedByUser?.Invoke(this.AudioConfiguration, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The icon defaults to the info image unless another one is passed. Each bar disposes
        /// itself when closed, so the container does not keep closed bars alive.
        /// </summary>
        private void SendNotification(string text, System.Drawing.Bitmap icon = null)
        {
            try
            {
                var notificationBar = new NotificationBar(Resources.Clear_16x16)
                {
                    Info = text,
                    Icon = Resources.Info_16x16,
                };

                if(icon != null)
                {
                    notificationBar.Icon = icon;
                }

                notificationBar.OnClose += (o, ea) => notificationBar.Dispose();
                notificationBarContainer1.ShowNotificationBar(notificationBar);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The configuration is saved after the dialog closes, whatever result the dialog returns.
        /// </summary>
        private void SettingsButton_Click(object sender, EventArgs e)
        {
            try
            {
                SettingsForm formSettings = new SettingsForm();
                formSettings.StartPosition = FormStartPosition.CenterParent;
                formSettings.Init(this.AudioConfiguration);
                formSettings.ShowDialog();

                this.SaveAudioConfiguration();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }


        /// <summary>
        /// Sets up the selectedAudioGroup tool
        /// </summary>
        /// <param name="node">selected treenode</param>
        private async System.Threading.Tasks.Task SetUpAudioGroupAsync(SpeakerTreeNode node)
        {
            // Registers the node's group with the shared controller. Only plain speakers are
            // checked by reading their current volume. The node's control is created once and
            // cached on the node, added to Panel2 only if SetAudioGroupAsync succeeds, and on
            // later selections brought forward and refreshed. Exceptions are tracked, not
            // rethrown, so callers see a completed task.
            try
            {
                this.audioGroupController.RegisterAudioGroup(node.AudioGroup);

                // The empty branch is deliberate: folders and zones skip the volume check and go
                // straight to building the control.
                if (node.AudioGroup.IsFolder || (node.AudioGroup is Zone)) { }
                else
                {
                    // Try to load information early - If this fails, then the entire view will do
                    object currentVolume = await this.audioGroupController.GetCurrentVolumeAsync(node.AudioGroup);
                    // A null volume ends setup without a control. The caller still sees success
                    // and hides the loader, so the right pane shows whatever was already there.
                    if (currentVolume == null)
                    {
                        return;
                    }
                }

                if (node.AudioUserControl == null)
                {
                    node.AudioUserControl = new SelectedAudioGroup();
                    // Subscribed only when the control is created, so each node's control forwards
                    // changes through one handler.
                    node.AudioUserControl.ConfigurationChangedByUser += this.SpeakerTreeView_ConfigurationChangedByUser;

                    bool success = await node.AudioUserControl.SetAudioGroupAsync(node.AudioGroup, this.audioGroupController, this.AudioConfiguration);
                    if (this.IsHandleCreated)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // This is the only place a node control is added to Panel2. The
                                // panel also holds the loader, the empty label and the error
                                // panel, which are layered using BringToFront.
                                this.splitContainer1.Panel2.Controls.Add(node.AudioUserControl);
                                node.AudioUserControl.Dock = DockStyle.Fill;
                                node.AudioUserControl.BringToFront();
                                node.AudioUserControl.Show();
                            }
                            else
                            {
                                node.AudioUserControl.Hide();
                            }
                        }));
                    }
                }
                else
                {
                    if (this.IsHandleCreated)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            node.AudioUserControl.BringToFront();
                            node.AudioUserControl.Show();
                        }));

                        // The refresh starts right after the show is queued, so it can begin
                        // before the control becomes visible.
                        await node.AudioUserControl.RefreshAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerTreeView_ConfigurationChangedByUser(object sender, EventArgs e)
        {
            this.ConfigurationChangedByUser?.Invoke(sender, e);
        }

        /// <summary>
        /// Enables the buttons that RefreshView disabled. BeginInvoke moves the change onto the UI
        /// thread, whichever thread the tree raises the event from.
        /// </summary>
        private void SpeakerTreeView_LoadingComplete(object sender, EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.RefreshButton.Enabled = true;
                    this.ManageGlobalList.Enabled = true;
                }));
            }
        }

        /// <summary>
        /// Save failures are swallowed. Only a failure whose message contains the server's
        /// newer-version text shows the simultaneous-usage dialog; every other failure is silent.
        /// </summary>
        private void SaveAudioConfiguration()
        {
            try
            {
                this.audioConfigurationService.Save(this.AudioConfiguration);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("A newer version of the custom setting exists on the server."))
                {
                    MessageBox.Show(Resources.SpeakerOtherUserError, Resources.SimultaneousUsage, MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// The link always requests Legacy mode, and handling the request is left to subscribers of
        /// OnAudioManagementModeRequest.
        /// </summary>
        private void ModeChangeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                this.OnAudioManagementModeRequest?.Invoke(sender, new AudioManagementModeRequestArgs(AudioManagementMode.Legacy));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Switch Mode Confirm Failed");
            }
        }

        #region Dispose
        /// <summary>
        /// Unregistering in Dispose stops the platform from calling the handler on a disposed
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveApplicationEventListener();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void AddApplicationEventListener()
        {
            // The filter limits the receiver to system configuration changed indications.
            configurationChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(SystemConfigurationChangedIndicationHandler, new MessageIdFilter(MessageId.System.SystemConfigurationChangedIndication));
        }

        private void RemoveApplicationEventListener()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(this.configurationChangedReceiver);
            configurationChangedReceiver = null;
        }

        /// <summary>
        /// Only sets the dirty flag and returns null. The rebuild waits until the control becomes
        /// visible again, or until Refresh or Ctrl+R is used.
        /// </summary>
        private object SystemConfigurationChangedIndicationHandler(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            configurationDirty = true;
            return null;
        }
    }
}
