/*
 * Shows one selected audio group (a single speaker, a folder or a zone) with its linked cameras, a
 * volume bar and a media list, and edits that group inside a shared AudioConfiguration.
 * SetAudioGroupAsync must run first, because it stores the group, controller and configuration
 * that every handler and RefreshAsync read. It then puts the volume controls in folder mode or
 * single-speaker mode and fills the camera and media lists. Camera, options and group-wide-volume
 * actions raise ConfigurationChangedByUser with the configuration as sender, while volume changes
 * are pushed through the controller and saved. Media lists load asynchronously behind a loader
 * image that is hidden again through BeginInvoke.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.MediaList;
using CameraAssistantExtension.Speaker.Common.UI;
using CameraAssistantExtension.Speaker.Legacy.CameraList;
using CameraAssistantExtension.Speaker.Legacy.ZoneManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using VideoOS.ConfigurationApi.ClientService;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Legacy.Forms
{
    public class SelectedAudioGroup : UserControl
    {
        /// <summary>
        /// The group on display, set only by SetAudioGroupAsync when it receives a non-null group.
        /// The handlers that use it read it without a null check, so they depend on that call
        /// having happened.
        /// </summary>
        private AudioGroup activeAudioGroup;
        /// <summary>
        /// Shared configuration, also passed as the sender of ConfigurationChangedByUser. Its
        /// FolderToAudioGroupMap is looked up by a speaker's ObjectId to find that speaker's Parent
        /// and GroupWideVolume.
        /// </summary>
        private AudioConfiguration audioConfiguration;
        private AudioGroupController audioGroupController;
        private Button addCameraButton;
        private Button removeCameraButton;
        private Label label1;
        private Label label2;
        private SplitContainer splitContainer1;
        private Button directoryButton;
        private ToolTip directoryTooltip;
        private ElementHost elementHost1;
        private SelectedAudioGroupBarControl selectedAudioGroupBarControl1;
        private ImageList buttonImageList;
        private CameraListBoxControl cameraListBoxControl;
        private BackgroundWorker backgroundWorker1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel mediaTableLayoutPanel;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel mainLayout;
        private Label noticeLabel;
        private ElementHost mediaListElementHost;
        private MediaListUserControl mediaListUserControl1;
        private TableLayoutPanel ToolbarTablePanel;
        private Button AudioGroupOptions;
        private Button RefreshButton;
        private PictureBox MediaLoader;
        private CheckBox FolderVolumeCheckbox;
        private IContainer components = null;

        /// <summary>
        /// Events are wired after InitializeComponent because the child controls exist only after
        /// it. The control starts hidden, and zeroing column 0 collapses the toolbar's first
        /// column, which holds no control (the toolbar's controls sit in columns 1 to 3).
        /// </summary>
        public SelectedAudioGroup()
        {
            InitializeComponent();
            cameraListBoxControl.SelectionChanged += CameraListBoxControl_SelectionChanged;
            selectedAudioGroupBarControl1.OnVolumeChanged += SelectedAudioGroupBarControl1_OnVolumeChanged;
            // Each image in the shared list is tinted once, in place, so every button that draws
            // from this ImageList starts in the normal colour.
            for (var i = 0; i < buttonImageList.Images.Count; i++)
            {
                buttonImageList.Images[i] = ImageManipulator.Colorize(buttonImageList.Images[i],
                    AudioThemeColors.NormalButtonState);
            }

            Hide();
            ToolbarTablePanel.ColumnStyles[0].Width = 0;
        }

        /// <summary>
        /// Raised with audioConfiguration as sender and EventArgs.Empty. The options, remove-camera
        /// and checkbox handlers raise it before they change anything; the add-camera handler
        /// raises it only after the picker reports a change.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;
        /// <summary>
        /// Used here only to save the configuration after a volume change.
        /// </summary>
        private AudioConfigurationService audioConfigService = new AudioConfigurationService();

        /// <summary>
        /// Reapplies the volume state of the already stored group and reloads its media list. It
        /// does not touch checkbox visibility for a plain folder or the camera list. Exceptions are
        /// sent to the tracker and not rethrown, so an awaiting caller always sees the task
        /// complete normally.
        /// </summary>
        public async Task RefreshAsync()
        {
            try
            {
                // Folders and zones go through SetFolderMode, which uses the stored Volume instead
                // of querying the controller. A zone is forced to group-wide volume and its
                // checkbox is hidden, because the checkbox handler ignores zones.
                if (activeAudioGroup.IsFolder || activeAudioGroup is Zone zone)
                {
                    if (activeAudioGroup is Zone)
                    {
                        activeAudioGroup.GroupWideVolume = true;
                        FolderVolumeCheckbox.Visible = false;
                    }

                    SetFolderMode();
                }
                else
                {
                    // A single speaker's volume is read from the controller. When GroupWideVolume
                    // is true, the slider and text box are shown but locked.
                    if (activeAudioGroup.GroupWideVolume == true)
                    {
                        var volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                        selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);

                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                    }
                    else
                    {
                        var volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                        selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);

                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;
                    }
                }

                RefreshMediaList();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Returns true when a non-null group was applied. It returns false for a null group, or
        /// after tracking any exception. The configuration is stored even when the group is null,
        /// while the group and controller are not.
        /// </summary>
        public async Task<bool> SetAudioGroupAsync(AudioGroup audioGroupIn, AudioGroupController audioGroupControllerIn,
            AudioConfiguration audioConfiguration)
        {
            try
            {
                this.audioConfiguration = audioConfiguration;

                if (audioGroupIn != null)
                {
                    activeAudioGroup = audioGroupIn;
                    this.audioGroupController = audioGroupControllerIn;

                    // The media host is shown on every call, even when the directory checks below
                    // load nothing into it.
                    this.mediaListElementHost.Show();

                    if (activeAudioGroup.IsFolder || activeAudioGroup is Zone zone)
                    {
                        if (activeAudioGroup is Zone)
                        {
                            activeAudioGroup.GroupWideVolume = true;
                            FolderVolumeCheckbox.Visible = false;
                        }
                        else
                        {
                            FolderVolumeCheckbox.Visible = true;
                        }

                        SetFolderMode();
                    }
                    else
                    {
                        // Only a folder that is not a zone shows the group-wide-volume checkbox.
                        FolderVolumeCheckbox.Visible = false;

                        if (activeAudioGroup.GroupWideVolume == true)
                        {
                            var volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                            selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);

                            selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                            selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                        }
                        else
                        {
                            // As in RefreshAsync, the slider is unlocked for a speaker without
                            // group-wide volume.
                            var volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                            selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);

                            selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                            selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;
                        }
                    }

                    // The camera list is given the group before it is populated from the
                    // configuration.
                    cameraListBoxControl.SetAudioGroup(activeAudioGroup);
                    cameraListBoxControl.PopulateListBox(audioConfiguration);

                    // Media is loaded when the group has no directory of its own and the master
                    // directory exists, or when the group's own directory exists. For example, if
                    // MediaDirectory is null and MasterDirectory is missing, nothing is reloaded
                    // and the list keeps its previous contents. RefreshMediaList repeats this same
                    // check.
                    if (activeAudioGroup.MediaDirectory == null || Directory.Exists(activeAudioGroup.MediaDirectory))
                    {
                        if (activeAudioGroup.MediaDirectory == null)
                        {
                            if (Directory.Exists(audioConfiguration.MasterDirectory))
                            {
                                mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                                RefreshMediaList();
                            }
                        }
                        else
                        {
                            mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                            RefreshMediaList();
                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return false;
            }
        }

        /// <summary>
        /// A null or empty text shows the normal layout. Any other text hides that layout and shows
        /// the notice label in its place, since both are direct children of this control.
        /// </summary>
        public void SetNoticeMessage(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                mainLayout.Show();
                noticeLabel.Hide();
            }
            else
            {
                mainLayout.Hide();
                noticeLabel.Show();
                noticeLabel.Text = text;
            }
        }

        /// <summary>
        /// The event fires only when the picker dialog returns true.
        /// </summary>
        private void AddCameraButton_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Associate Camera");

                if (cameraListBoxControl.OpenCameraPickerDialog(audioConfiguration))
                {
                    ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The event is raised before the dialog opens, so listeners are notified even if the
        /// dialog changes nothing. The old directory is captured first. Because ShowDialog blocks,
        /// the FormClosed comparison runs before this method returns, and it reloads media only
        /// when the group's directory string changed.
        /// </summary>
        private void AudioGroupOptions_Click(object sender, EventArgs e)
        {
            try
            {
                ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);

                var settings = new SettingsFormAudioGroup();
                settings.Init(activeAudioGroup, audioConfiguration);
                var oldDirectory = activeAudioGroup.MediaDirectory;

                settings.FormClosed += (o, ev) =>
                {
                    if (oldDirectory != activeAudioGroup.MediaDirectory)
                    {
                        RefreshMediaList();
                    }
                };

                settings.ShowDialog();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Recolours the hovered button's current image with the hover colour. MouseLeave recolours
        /// it back to the normal colour, and both work from whatever image the button currently
        /// holds.
        /// </summary>
        private void Button_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    var c = sender as Button;
                    c.Image = ImageManipulator.Colorize(c.Image, AudioThemeColors.HoverButtonState);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    var c = sender as Button;
                    c.Image = ImageManipulator.Colorize(c.Image, AudioThemeColors.NormalButtonState);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The list control passes a bool as the sender. Any other sender type, or false, disables
        /// the remove button.
        /// </summary>
        private void CameraListBoxControl_SelectionChanged(object sender, EventArgs e)
        {
            removeCameraButton.Enabled = sender is bool b && b;
        }

        /// <summary>
        /// Opens the configuration's master directory through the shell, not the group's own
        /// MediaDirectory. Only a Win32Exception, raised for example when the folder cannot be
        /// opened, is turned into a message box.
        /// </summary>
        private void DirectoryButton_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(audioConfiguration.MasterDirectory);
            }
            catch (Win32Exception)
            {
                MessageBox.Show(Resources.NoMediaFolderMessage, Resources.NoMediaFolderCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps only direct children of the group, meaning speakers whose map entry has this
        /// group's ObjectId as its Parent. For example, folder F holding speaker A (parent F) and
        /// speaker B (parent subfolder G) gives [A].
        /// </summary>
        private List<FQID> FilterChildrenFromSpeakerList(AudioGroup audioGroup)
        {
            return audioGroup.SpeakerList
                .Where(speaker =>
                    audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].Parent == audioGroup.Id.ObjectId)
                .ToList();
        }

        /// <summary>
        /// Zones are ignored. Checking the box sets GroupWideVolume on the folder and its direct
        /// children, unlocks the slider, and sends the folder's volume to those children without
        /// awaiting. Unchecking clears the same flags and locks the slider, but sends no volume.
        /// </summary>
        private void FolderVolumeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!(activeAudioGroup is Zone))
                {
                    ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);
                    if (FolderVolumeCheckbox.Checked == true)
                    {
                        Tracker.Instance.TrackEvent("Enabled Group Wide Volume");

                        activeAudioGroup.GroupWideVolume = true;
                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;

                        FilterChildrenFromSpeakerList(activeAudioGroup)
                            .ForEach(fqid =>
                                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].GroupWideVolume = true);

                        // Tracked as a fire-and-forget task, so any failure reaches the tracker
                        // rather than this catch block.
                        audioGroupController.AdjustVolumeAsync(activeAudioGroup,
                            FilterChildrenFromSpeakerList(activeAudioGroup)).Track(Tracker.Instance);
                    }
                    else
                    {
                        activeAudioGroup.GroupWideVolume = false;

                        FilterChildrenFromSpeakerList(activeAudioGroup)
                            .ForEach(fqid =>
                                audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].GroupWideVolume = false);

                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                RefreshMediaList();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Shows the loader, then fills the media list asynchronously. The continuation may run off
        /// the UI thread, so it hides the loader through BeginInvoke, and only if the window handle
        /// exists. When the load faults, the inner exception is logged and the loader stays
        /// visible.
        /// </summary>
        private void RefreshMediaList()
        {
            try
            {
                // The same directory rule as in SetAudioGroupAsync. When neither the group's
                // directory nor the master directory qualifies, the loader is not shown and
                // nothing is loaded.
                if (activeAudioGroup.MediaDirectory == null || Directory.Exists(activeAudioGroup.MediaDirectory))
                {
                    if (activeAudioGroup.MediaDirectory == null)
                    {
                        if (Directory.Exists(audioConfiguration.MasterDirectory))
                        {
                            MediaLoader.Visible = true;
                            MediaLoader.BringToFront();
                            this.mediaListUserControl1.SetAudioConfiguration(this.audioConfiguration);

                            mediaListUserControl1
                                .PopulateMediaListAsync(audioGroupController, activeAudioGroup)
                                .ContinueWith(a =>
                                {
                                    if (a.IsFaulted)
                                    {
                                        Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                                    }
                                    else
                                    {
                                        if (IsHandleCreated == true)
                                        {
                                            MediaLoader.BeginInvoke(new Action(() => MediaLoader.Visible = false));
                                        }
                                    }
                                });
                        }
                    }
                    else
                    {
                        MediaLoader.Visible = true;
                        MediaLoader.BringToFront();
                        this.mediaListUserControl1.SetAudioConfiguration(this.audioConfiguration);

                        mediaListUserControl1
                            .PopulateMediaListAsync(audioGroupController, activeAudioGroup)
                            .ContinueWith(a =>
                            {
                                if (a.IsFaulted)
                                {
                                    Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                                }
                                else
                                {
                                    if (IsHandleCreated == true)
                                    {
                                        MediaLoader.BeginInvoke(new Action(() => MediaLoader.Visible = false));
                                    }
                                }
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The event is raised before the camera is removed from the list. Unlike the other
        /// handlers, exceptions here are not caught.
        /// </summary>
        private void RemoveCameraButton_Click(object sender, EventArgs e)
        {
            ConfigurationChangedByUser?.Invoke(audioConfiguration, EventArgs.Empty);

            cameraListBoxControl.RemoveCamera();
        }

        /// <summary>
        /// The slider value is cast to int, which truncates it; for example 42.7 becomes 42.
        /// SetVolumeAsync is not awaited, so the configuration is saved while the adjustment may
        /// still be running. A server fault whose message reports a newer setting is shown as a
        /// simultaneous-usage message box instead of being tracked.
        /// </summary>
        private void SelectedAudioGroupBarControl1_OnVolumeChanged(object sender, EventArgs e)
        {
            try
            {
                activeAudioGroup.Volume = (int)selectedAudioGroupBarControl1.VolumeSlider.Value;

                SetVolumeAsync().Track(Tracker.Instance);

                Tracker.Instance.TrackEvent("Volume Adjusted");

                audioConfigService.Save(audioConfiguration);
            }
            catch (FaultException<ServerExceptionFault> ex) when (ex.Message.Contains("A newer version of the custom setting exists on the server."))
            {
                MessageBox.Show(Resources.SpeakerOtherUserError, Resources.SimultaneousUsage, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The checkbox mirrors the group's flag. A group-wide folder or any zone gets unlocked
        /// controls, the stored Volume, and an immediate push of that volume: to every speaker for
        /// a zone, or only to direct children for a folder, using the same filter as
        /// FilterChildrenFromSpeakerList. Otherwise the controls are locked and no volume is sent.
        /// </summary>
        private void SetFolderMode()
        {
            try
            {
                // Setting Checked to a different value raises CheckedChanged, which runs
                // FolderVolumeCheckbox_CheckedChanged. For a non-zone folder, that raises
                // ConfigurationChangedByUser during setup.
                FolderVolumeCheckbox.Checked = activeAudioGroup.GroupWideVolume;
                if (activeAudioGroup.GroupWideVolume == true || activeAudioGroup is Zone)
                {
                    selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                    selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;

                    selectedAudioGroupBarControl1.Initialize(activeAudioGroup, activeAudioGroup.Volume);

                    if (activeAudioGroup is Zone zone)
                    {
                        audioGroupController.AdjustVolumeAsync(activeAudioGroup, activeAudioGroup.SpeakerList)
                            .Track(Tracker.Instance);
                    }
                    else
                    {
                        var speakerList = activeAudioGroup.SpeakerList
                            .Where(speaker => audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].Parent == activeAudioGroup.Id.ObjectId)
                            .ToList();

                        audioGroupController.AdjustVolumeAsync(activeAudioGroup, speakerList).Track(Tracker.Instance);
                    }
                }
                else
                {
                    selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                    selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;

                    selectedAudioGroupBarControl1.Initialize(activeAudioGroup, activeAudioGroup.Volume);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Chooses the speakers to adjust: direct children for a folder, every speaker for a zone,
        /// or the group's own Id for a single speaker. IsFolder is tested first, so a zone that is
        /// also a folder takes the folder path. For zones, ZoneHandler then updates the zone volume
        /// in the configuration. Exceptions are tracked, not rethrown.
        /// </summary>
        private async Task SetVolumeAsync()
        {
            try
            {
                if (activeAudioGroup.IsFolder)
                {
                    await audioGroupController.AdjustVolumeAsync(activeAudioGroup,
                        FilterChildrenFromSpeakerList(activeAudioGroup));
                }
                else if (activeAudioGroup is Zone zone)
                {
                    await audioGroupController.AdjustVolumeAsync(zone, new List<FQID>(zone.SpeakerList));
                    ZoneHandler.UpdateZoneVolume(audioConfiguration, zone, activeAudioGroup);
                }
                else
                {
                    await audioGroupController.AdjustVolumeAsync(activeAudioGroup, new List<FQID> { activeAudioGroup.Id });
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The container owns the image list and tooltip that InitializeComponent created with it.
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
        /// Builds the layout. The toolbar row holds the options button, the hosted volume bar and
        /// the checkbox, and sits above a split container. The split container has camera buttons
        /// and the camera list in its fixed left panel, and refresh and directory buttons, the
        /// media list and the loader in its right panel. The notice label sits beside the main
        /// layout for SetNoticeMessage to swap in.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(SelectedAudioGroup));
            label1 = new Label();
            label2 = new Label();
            splitContainer1 = new SplitContainer();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            addCameraButton = new Button();
            buttonImageList = new ImageList(components);
            removeCameraButton = new Button();
            cameraListBoxControl = new CameraListBoxControl();
            mediaTableLayoutPanel = new TableLayoutPanel();
            mediaListElementHost = new ElementHost();
            mediaListUserControl1 = new MediaListUserControl();
            tableLayoutPanel3 = new TableLayoutPanel();
            RefreshButton = new Button();
            directoryButton = new Button();
            MediaLoader = new PictureBox();
            directoryTooltip = new ToolTip(components);
            AudioGroupOptions = new Button();
            backgroundWorker1 = new BackgroundWorker();
            mainLayout = new TableLayoutPanel();
            ToolbarTablePanel = new TableLayoutPanel();
            elementHost1 = new ElementHost();
            selectedAudioGroupBarControl1 = new SelectedAudioGroupBarControl();
            FolderVolumeCheckbox = new CheckBox();
            noticeLabel = new Label();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            mediaTableLayoutPanel.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            ((ISupportInitialize)MediaLoader).BeginInit();
            mainLayout.SuspendLayout();
            ToolbarTablePanel.SuspendLayout();
            SuspendLayout();
            // label1
            label1.BackColor = SystemColors.Menu;
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // splitContainer1
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel2);
            splitContainer1.Panel2.Controls.Add(mediaTableLayoutPanel);
            splitContainer1.Panel2.Controls.Add(MediaLoader);
            // tableLayoutPanel2
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel2.Controls.Add(cameraListBoxControl, 1, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // tableLayoutPanel1
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(addCameraButton, 2, 0);
            tableLayoutPanel1.Controls.Add(removeCameraButton, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // addCameraButton
            addCameraButton.Cursor = Cursors.Hand;
            resources.ApplyResources(addCameraButton, "addCameraButton");
            addCameraButton.FlatAppearance.BorderSize = 0;
            addCameraButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            addCameraButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            addCameraButton.ImageList = buttonImageList;
            addCameraButton.Name = "addCameraButton";
            directoryTooltip.SetToolTip(addCameraButton, resources.GetString("addCameraButton.ToolTip"));
            addCameraButton.UseVisualStyleBackColor = true;
            addCameraButton.Click += AddCameraButton_Click;
            addCameraButton.MouseEnter += Button_MouseEnter;
            addCameraButton.MouseLeave += Button_MouseLeave;
            // buttonImageList
            buttonImageList.ImageStream = (ImageListStreamer)resources.GetObject("buttonImageList.ImageStream");
            buttonImageList.TransparentColor = Color.Transparent;
            buttonImageList.Images.SetKeyName(0, "Upload_24x24.png");
            buttonImageList.Images.SetKeyName(1, "RemoveFromServer_24x24.png");
            buttonImageList.Images.SetKeyName(2, "AddCircle_24x24.png");
            buttonImageList.Images.SetKeyName(3, "RemoveCircle_24x24.png");
            buttonImageList.Images.SetKeyName(4, "MediaLibrary_24x24.png");
            buttonImageList.Images.SetKeyName(5, "Settings_24x24.png");
            buttonImageList.Images.SetKeyName(6, "Refresh_24x24.png");
            // removeCameraButton
            removeCameraButton.Cursor = Cursors.Hand;
            resources.ApplyResources(removeCameraButton, "removeCameraButton");
            removeCameraButton.FlatAppearance.BorderSize = 0;
            removeCameraButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            removeCameraButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            removeCameraButton.ImageList = buttonImageList;
            removeCameraButton.Name = "removeCameraButton";
            directoryTooltip.SetToolTip(removeCameraButton, resources.GetString("removeCameraButton.ToolTip"));
            removeCameraButton.UseVisualStyleBackColor = true;
            removeCameraButton.Click += RemoveCameraButton_Click;
            removeCameraButton.MouseEnter += Button_MouseEnter;
            removeCameraButton.MouseLeave += Button_MouseLeave;
            // cameraListBoxControl
            resources.ApplyResources(cameraListBoxControl, "cameraListBoxControl");
            cameraListBoxControl.BackColor = SystemColors.Window;
            cameraListBoxControl.Name = "cameraListBoxControl";
            // mediaTableLayoutPanel
            resources.ApplyResources(mediaTableLayoutPanel, "mediaTableLayoutPanel");
            mediaTableLayoutPanel.Controls.Add(mediaListElementHost, 0, 1);
            mediaTableLayoutPanel.Controls.Add(tableLayoutPanel3, 0, 0);
            mediaTableLayoutPanel.Name = "mediaTableLayoutPanel";
            // mediaListElementHost
            resources.ApplyResources(mediaListElementHost, "mediaListElementHost");
            mediaListElementHost.Name = "mediaListElementHost";
            mediaListElementHost.Child = mediaListUserControl1;
            // tableLayoutPanel3
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(RefreshButton, 0, 0);
            tableLayoutPanel3.Controls.Add(directoryButton, 1, 0);
            tableLayoutPanel3.Controls.Add(label2, 2, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // RefreshButton
            RefreshButton.Cursor = Cursors.Hand;
            resources.ApplyResources(RefreshButton, "RefreshButton");
            RefreshButton.FlatAppearance.BorderSize = 0;
            RefreshButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            RefreshButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            RefreshButton.ImageList = buttonImageList;
            RefreshButton.Name = "RefreshButton";
            directoryTooltip.SetToolTip(RefreshButton, resources.GetString("RefreshButton.ToolTip"));
            RefreshButton.UseVisualStyleBackColor = true;
            RefreshButton.Click += RefreshButton_Click;
            RefreshButton.MouseEnter += Button_MouseEnter;
            RefreshButton.MouseLeave += Button_MouseLeave;
            // directoryButton
            directoryButton.Cursor = Cursors.Hand;
            resources.ApplyResources(directoryButton, "directoryButton");
            directoryButton.FlatAppearance.BorderSize = 0;
            directoryButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            directoryButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            directoryButton.ImageList = buttonImageList;
            directoryButton.Name = "directoryButton";
            directoryTooltip.SetToolTip(directoryButton, resources.GetString("directoryButton.ToolTip"));
            directoryButton.UseVisualStyleBackColor = true;
            directoryButton.Click += DirectoryButton_Click;
            directoryButton.MouseEnter += Button_MouseEnter;
            directoryButton.MouseLeave += Button_MouseLeave;
            // MediaLoader
            resources.ApplyResources(MediaLoader, "MediaLoader");
            MediaLoader.Image = Resources.Loader;
            MediaLoader.Name = "MediaLoader";
            MediaLoader.TabStop = false;
            // AudioGroupOptions
            AudioGroupOptions.Cursor = Cursors.Hand;
            resources.ApplyResources(AudioGroupOptions, "AudioGroupOptions");
            AudioGroupOptions.FlatAppearance.BorderSize = 0;
            AudioGroupOptions.FlatAppearance.MouseDownBackColor = Color.Transparent;
            AudioGroupOptions.FlatAppearance.MouseOverBackColor = Color.Transparent;
            AudioGroupOptions.ImageList = buttonImageList;
            AudioGroupOptions.Name = "AudioGroupOptions";
            directoryTooltip.SetToolTip(AudioGroupOptions, resources.GetString("AudioGroupOptions.ToolTip"));
            AudioGroupOptions.UseVisualStyleBackColor = true;
            AudioGroupOptions.Click += AudioGroupOptions_Click;
            AudioGroupOptions.MouseEnter += Button_MouseEnter;
            AudioGroupOptions.MouseLeave += Button_MouseLeave;
            // mainLayout
            mainLayout.BackColor = SystemColors.Control;
            resources.ApplyResources(mainLayout, "mainLayout");
            mainLayout.Controls.Add(ToolbarTablePanel, 0, 0);
            mainLayout.Controls.Add(splitContainer1, 1, 1);
            mainLayout.Name = "mainLayout";
            // ToolbarTablePanel
            resources.ApplyResources(ToolbarTablePanel, "ToolbarTablePanel");
            ToolbarTablePanel.BackColor = SystemColors.Window;
            ToolbarTablePanel.Controls.Add(AudioGroupOptions, 1, 0);
            ToolbarTablePanel.Controls.Add(elementHost1, 2, 0);
            ToolbarTablePanel.Controls.Add(FolderVolumeCheckbox, 3, 0);
            ToolbarTablePanel.Name = "ToolbarTablePanel";
            // elementHost1
            resources.ApplyResources(elementHost1, "elementHost1");
            elementHost1.BackColor = SystemColors.Window;
            elementHost1.Name = "elementHost1";
            elementHost1.Child = selectedAudioGroupBarControl1;
            // FolderVolumeCheckbox
            resources.ApplyResources(FolderVolumeCheckbox, "FolderVolumeCheckbox");
            FolderVolumeCheckbox.Name = "FolderVolumeCheckbox";
            FolderVolumeCheckbox.UseVisualStyleBackColor = true;
            FolderVolumeCheckbox.CheckedChanged += FolderVolumeCheckbox_CheckedChanged;
            // noticeLabel
            resources.ApplyResources(noticeLabel, "noticeLabel");
            noticeLabel.Name = "noticeLabel";
            // SelectedAudioGroup
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLight;
            Controls.Add(mainLayout);
            Controls.Add(noticeLabel);
            Name = "SelectedAudioGroup";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            mediaTableLayoutPanel.ResumeLayout(false);
            mediaTableLayoutPanel.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ((ISupportInitialize)MediaLoader).EndInit();
            mainLayout.ResumeLayout(false);
            mainLayout.PerformLayout();
            ToolbarTablePanel.ResumeLayout(false);
            ToolbarTablePanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
