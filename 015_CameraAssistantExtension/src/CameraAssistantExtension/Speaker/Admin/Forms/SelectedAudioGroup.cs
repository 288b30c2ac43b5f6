/*
 * Drives the admin view for one selected audio group, which may be a single speaker, a folder or a
 * zone: a volume bar, the list of associated cameras and the list of media clips.
 * SetAudioGroupAsync must run first, because it stores the group, controller and configuration
 * that RefreshAsync and every handler read, and those fields start out null or unset. Folders and
 * zones go through SetFolderMode, which syncs the group-wide checkbox and pushes the stored volume
 * to speakers, while single speakers ask the controller for their current volume. Most user edits
 * raise ConfigurationChangedByUser, and a volume change saves the configuration through the
 * service. The media list fills asynchronously behind a loader picture, and most handlers report
 * exceptions to the tracker instead of rethrowing them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using CameraAssistantExtension.Speaker.Admin.ZoneManager;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Admin.Forms
{
    public partial class SelectedAudioGroup : UserControl
    {
        /// <summary>
        /// Raised with the current AudioConfiguration as sender and empty arguments; the options,
        /// checkbox and remove handlers raise it before applying their change, the add handler only
        /// after the picker dialog returns true.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;

        /// <summary>
        /// Wires the camera-list and volume-bar events, which needs the controls
        /// InitializeComponent has just created, then starts hidden with the zone button's toolbar
        /// column collapsed.
        /// </summary>
        public SelectedAudioGroup()
        {
            InitializeComponent();

            // Subscribe events
            cameraListBoxControl.SelectionChanged += CameraListBoxControl_SelectionChanged;
            selectedAudioGroupBarControl1.OnVolumeChanged += SelectedAudioGroupBarControl1_OnVolumeChanged;

            // Colorize images
            for (int i = 0; i < buttonImageList.Images.Count; i++)
            {
                // Buttons draw from this list by index or key, so replacing each image in place
                // gives every button the tinted version without touching the buttons.
                buttonImageList.Images[i] = ImageManipulator.Colorize(buttonImageList.Images[i], AudioThemeColors.NormalButtonState);
            }

            // Another set visibility values
            this.Hide();
            // Column 0 holds CreateZoneButton; zero width collapses it so the settings button sits
            // at the left edge until ShowCreateZoneButton restores 25 pixels.
            this.ToolbarTablePanel.ColumnStyles[0].Width = 0;
        }


        /// <summary>
        /// Re-applies the volume state of the group already stored by SetAudioGroupAsync and
        /// reloads the media list; unlike that method it leaves the camera list and, for folders,
        /// the checkbox visibility unchanged. With no group stored, the resulting exception is
        /// caught and tracked.
        /// </summary>
        public async Task RefreshAsync()
        {
            try
            {
                // Determine if this audioGroup is zone/folder determine folder state
                if (activeAudioGroup.IsFolder || activeAudioGroup is Zone)
                {
                    if (activeAudioGroup is Zone)
                    {
                        // A zone is always treated as group-wide, so the flag is forced on the
                        // group object itself before SetFolderMode reads it.
                        activeAudioGroup.GroupWideVolume = true;
                        this.FolderVolumeCheckbox.Visible = false;
                    }
                    SetFolderMode();
                }
                // Set volume and other settings
                else
                {
                    //Set volume to settings value
                    if (activeAudioGroup.GroupWideVolume)
                    {
                        // GroupWideVolume on a plain speaker is the flag a parent folder's
                        // checkbox sets on its children, so the bar shows the speaker's live
                        // volume but stays locked.
                        int volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup); ;
                        selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);
                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                    }
                    else
                    {
                        int volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                        selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);
                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;
                    }
                }

                // Finally populate all medialist items
                RefreshMediaList();
            }
            catch (Exception exception)
            {
                // Failures are tracked rather than rethrown, so an awaiting caller always sees a
                // completed task.
                Tracker.Instance.TrackException(exception, null, null, null);
            }

           
        }


        /// <summary>
        /// Returns true once a non-null group has been fully applied, false for a null group or any
        /// exception. The fields are assigned first because SetFolderMode and RefreshMediaList read
        /// them.
        /// </summary>
        public async Task<bool> SetAudioGroupAsync(AudioGroup audioGroupIn, AudioGroupController audioGroupControllerIn,
            AudioConfiguration audioConfiguration)
        {
            try
            {
                this.audioConfiguration = audioConfiguration;

                // A null group returns false, but the configuration above has already been
                // replaced while the previous group and controller stay in place.
                if (audioGroupIn != null)
                {
                    this.activeAudioGroup = audioGroupIn;
                    this.audioGroupController = audioGroupControllerIn;
                    this.mediaListElementHost.Show();

                    // Determine if this audioGroup is zone/folder determine folder state
                    if (activeAudioGroup.IsFolder || activeAudioGroup is Zone)
                    {
                        // Only non-zone folders get the group-wide checkbox; zones have it hidden
                        // and always use group-wide volume.
                        if (activeAudioGroup is Zone)
                        {
                            activeAudioGroup.GroupWideVolume = true;
                            this.FolderVolumeCheckbox.Visible = false;
                        }
                        else
                        {
                            this.FolderVolumeCheckbox.Visible = true;
                        }

                        SetFolderMode();
                    }
                    // Set volume and other settings
                    else
                    {
                        // Plain speakers never show the checkbox; their flag is set from a parent
                        // folder.
                        FolderVolumeCheckbox.Visible = false;
                        //Set volume to settings value
                        if (activeAudioGroup.GroupWideVolume)
                        {
                            int volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                            selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);
                            selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                            selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                        }
                        else
                        {
                            int volume = await audioGroupController.GetCurrentVolumeAsync(activeAudioGroup);
                            selectedAudioGroupBarControl1.Initialize(activeAudioGroup, volume);
                            selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                            selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;
                        }
                    }

                    // Set camera list
                    this.cameraListBoxControl.SetAudioGroup(activeAudioGroup);
                    // SetAudioGroup runs before PopulateListBox so the list knows which group's
                    // cameras to show.
                    this.cameraListBoxControl.PopulateListBox(audioConfiguration);

                    // Media load only when the group's own directory exists, or when it has none
                    // and the master directory exists. For example, a null MediaDirectory with a
                    // missing MasterDirectory loads nothing, leaves the list as it was, and still
                    // returns true.
                    if (activeAudioGroup.MediaDirectory == null || Directory.Exists(activeAudioGroup.MediaDirectory))
                    {
                        if (activeAudioGroup.MediaDirectory == null)
                        {
                            if (Directory.Exists(audioConfiguration.MasterDirectory))
                            {
                                this.mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                                RefreshMediaList();
                            }
                        }
                        else
                        {
                            this.mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                            RefreshMediaList();
                        }
                    }
                    // True even when the media list was skipped by the directory checks above.
                    return true;
                }
                else return false;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
                return false;
            }
        }

        /// <summary>
        /// Show or hide a message box
        /// </summary>
        /// <param name="text"></param>
        public void SetNoticeMessage(String text)
        {
            // Null or empty text shows the main layout; any other text hides it and shows the
            // label instead. Both fill the whole control, so only one is visible at a time.
            if (String.IsNullOrEmpty(text))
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

        public void ShowCreateZoneButton()
        {
            // Restores the 25-pixel column collapsed in the constructor. CreateZoneButton is a
            // public field, so a click handler can be attached from outside.
            ToolbarTablePanel.ColumnStyles[0].Width = 25;

            CreateZoneButton.Show();
        }

        #region Events

        /// <summary>
        /// Handle click of camera add. Will pop up a dialog of available cameras to assign to this group
        /// Camera picker dialog result should set the current groups cameras. 
        /// </summary>
        private void AddCameraButton_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Associate Camera");
                // The camera-list control returns whether the user confirmed the picker; only a
                // true result notifies listeners.
                if (this.cameraListBoxControl.OpenCameraPickerDialog(this.audioConfiguration))
                {
                    ConfigurationChangedByUser?.Invoke(this.audioConfiguration, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void AudioGroupOptions_Click(object sender, EventArgs e)
        {
            try
            {
                // Listeners are notified before the dialog opens, so this fires even if the user
                // closes it without changes.
                ConfigurationChangedByUser?.Invoke(this.audioConfiguration, EventArgs.Empty);

                SettingsFormAudioGroup settingsForm = new SettingsFormAudioGroup();
                settingsForm.Init(this.activeAudioGroup, this.audioConfiguration);
                // The directory is captured before the dialog so the FormClosed handler can
                // compare; ShowDialog is modal, so that handler runs before ShowDialog returns,
                // and the media list reloads only when MediaDirectory changed.
                string oldDirectory = activeAudioGroup.MediaDirectory;
                settingsForm.FormClosed += (object o, FormClosedEventArgs ev) =>
                {
                    if (oldDirectory != activeAudioGroup.MediaDirectory)
                    {
                        RefreshMediaList();
                    }
                };
                settingsForm.ShowDialog();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void Button_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    Button button = sender as Button;
                    // Tints whatever image the button currently shows; MouseLeave reverses this
                    // with the normal color.
                    button.Image = ImageManipulator.Colorize(button.Image, AudioThemeColors.HoverButtonState);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    Button button = sender as Button;
                    button.Image = ImageManipulator.Colorize(button.Image, AudioThemeColors.NormalButtonState);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        /// <summary>
        /// Disables remove camera button if selection is empty.
        /// </summary>
        private void CameraListBoxControl_SelectionChanged(object sender, EventArgs e)
        {
            // The sender carries a boolean, not a control: true when the camera list has a
            // selection. Any non-boolean sender disables the button.
            this.removeCameraButton.Enabled = sender is bool && (bool)sender;
        }

        private void DirectoryButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the master directory, not the group's own MediaDirectory, through the
                // shell. Only Win32Exception, raised when the path cannot be opened, is handled
                // here.
                Process.Start(this.audioConfiguration.MasterDirectory);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show("Your media folder can't be located.", "No media folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Given an AudioGroup's speaker list, return list of FQIDs whose parent is the AudioGroup.
        /// </summary>
        /// <returns></returns>
        private List<FQID> FilterChildrenFromSpeakerList(AudioGroup audioGroup)
        {
            // Looks up each speaker's entry in the map by ObjectId and keeps only those whose
            // Parent is this group. For example, folder F holding A with parent F and B with
            // parent subfolder G yields [A].
            return audioGroup.SpeakerList.Where(speaker => this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].Parent == audioGroup.Id.ObjectId).ToList();

        }

        private void FolderVolumeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Zones keep the checkbox hidden and are always group-wide, so their changes are
                // ignored.
                if (!(activeAudioGroup is Zone))
                {
                    ConfigurationChangedByUser?.Invoke(this.audioConfiguration, EventArgs.Empty);

                    // CheckedChanged also fires when SetFolderMode assigns Checked to a different
                    // value, so loading a folder can run this branch and push volume too.
                    if (FolderVolumeCheckbox.Checked)
                    {
                        Tracker.Instance.TrackEvent("Enabled Group Wide Volume");
                        // set all inner speakers to groupwide volume settings
                        activeAudioGroup.GroupWideVolume = true;

                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;

                        // Only direct children are flagged, which locks their own bars; the
                        // folder's volume is then sent to that same filtered list, and the task is
                        // handed to Track rather than awaited.
                        FilterChildrenFromSpeakerList(activeAudioGroup).ForEach(fqid =>
                        audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].GroupWideVolume = true);

                        //Send out group wide volume settings requests
                        audioGroupController.AdjustVolumeAsync(activeAudioGroup, FilterChildrenFromSpeakerList(activeAudioGroup))
                            .Track(Tracker.Instance);
                    }
                    else
                    {
                        // set all inner speakers to inner speaker volume settings
                        activeAudioGroup.GroupWideVolume = false;
                        // Unchecking returns each direct child to its own setting and locks the
                        // folder's bar; no volume is sent.
                        FilterChildrenFromSpeakerList(activeAudioGroup).ForEach(fqid =>
                        audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId].GroupWideVolume = false);
                        selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                        selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.RefreshMediaList();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        // Asynchronous
        private void RefreshMediaList()
        {
            // Uses the same directory rule as SetAudioGroupAsync and does nothing when it fails.
            // The loader covers the list during population and is hidden on success; on a fault it
            // stays visible and the error is tracked.
            try
            {
                // Continue to populate. Directory can be null for some cases.
                // If direcotry is not null, we will require that it exists
                if (activeAudioGroup.MediaDirectory == null || Directory.Exists(activeAudioGroup.MediaDirectory))
                {

                    // Directory is null, then must we must have audioconfig medie directory, not null, but must exist.
                    if (activeAudioGroup.MediaDirectory == null)
                    {
                        if (Directory.Exists(audioConfiguration.MasterDirectory))
                        {
                            // Show the loader 
                            this.MediaLoader.Visible = true;
                            // The loader and the media table both fill the same split panel, so
                            // BringToFront is what places the loader on top.
                            this.MediaLoader.BringToFront();

                            // Begin asynchronous populating
                            mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                            mediaListUserControl1.PopulateMediaListAsync(audioGroupController, activeAudioGroup)
                            .ContinueWith(a =>
                            {
                                // The continuation has no scheduler argument and may run off the
                                // UI thread, which is why the loader is hidden through
                                // BeginInvoke.
                                if (a.IsFaulted)
                                {
                                    // On failure only the first inner exception of the aggregate
                                    // is reported and the loader stays visible.
                                    Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                                }
                                else
                                {
                                    // BeginInvoke needs a window handle; once the control has
                                    // none, hiding the loader is skipped.
                                    if (this.IsHandleCreated)
                                    {
                                        MediaLoader.BeginInvoke((Action)(() => MediaLoader.Visible = false));
                                    }
                                }
                            });
                        }
                    }
                    else
                    {
                        // Show the loader 
                        this.MediaLoader.Visible = true;
                        this.MediaLoader.BringToFront();
                        

                        // Begin asynchronous populating
                        mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                        mediaListUserControl1.PopulateMediaListAsync(audioGroupController, activeAudioGroup)
                            .ContinueWith(a =>
                            {
                                if (a.IsFaulted)
                                {
                                    Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                                }
                                else
                                {
                                    if (this.IsHandleCreated)
                                    {
                                        MediaLoader.BeginInvoke((Action)(() => MediaLoader.Visible = false));
                                    }
                                }
                            });
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void RemoveCameraButton_Click(object sender, EventArgs e)
        {
            // Listeners hear of the change before the selected camera is removed; the button is
            // only enabled while a selection exists.
            ConfigurationChangedByUser?.Invoke(this.audioConfiguration, EventArgs.Empty);
            this.cameraListBoxControl.RemoveCamera();
        }

        private void SelectedAudioGroupBarControl1_OnVolumeChanged(object sender, EventArgs e)
        {
            try
            {
                // The slider value is truncated to an int, so 42.7 becomes 42. The push below runs
                // without awaiting, so the configuration is saved before the speakers have been
                // updated.
                this.activeAudioGroup.Volume = (int)this.selectedAudioGroupBarControl1.VolumeSlider.Value;
                SetVolumeAsync().Track(Tracker.Instance);
                Tracker.Instance.TrackEvent("Volume Adjusted");
                this.audioConfigService.Save(this.audioConfiguration);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void SetFolderMode()
        {
            try
            {
                // Assigning a different value raises FolderVolumeCheckbox_CheckedChanged, which
                // can notify listeners and send volume.
                FolderVolumeCheckbox.Checked = this.activeAudioGroup.GroupWideVolume;

                // For zones and group-wide folders the bar is enabled, shows the stored Volume
                // rather than a live reading, and that volume is pushed to speakers.
                if (activeAudioGroup.GroupWideVolume || activeAudioGroup is Zone)
                {
                    selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = true;
                    selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = true;
                    selectedAudioGroupBarControl1.Initialize(activeAudioGroup, activeAudioGroup.Volume);

                    if (activeAudioGroup is Zone)
                        audioGroupController.AdjustVolumeAsync(activeAudioGroup, activeAudioGroup.SpeakerList).Track(Tracker.Instance);
                    else
                    {
                        // Same filter as FilterChildrenFromSpeakerList: only direct children
                        // receive the folder volume, never speakers in nested subfolders.
                        var speakers = activeAudioGroup.SpeakerList.Where(speaker => this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].Parent == activeAudioGroup.Id.ObjectId)
                            .ToList();
                        audioGroupController.AdjustVolumeAsync(activeAudioGroup, speakers).Track(Tracker.Instance);
                    }
                }
                else
                {
                    // A folder without group-wide volume shows its stored volume but cannot be
                    // edited.
                    selectedAudioGroupBarControl1.VolumeSlider.IsEnabled = false;
                    selectedAudioGroupBarControl1.VolumeTextBox.IsEnabled = false;
                    selectedAudioGroupBarControl1.Initialize(activeAudioGroup, activeAudioGroup.Volume);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        /// <summary>
        /// Picks the targets for the group's volume: a folder's direct children, all speakers of a
        /// zone, or just the speaker itself. IsFolder is checked first, so it decides before the
        /// zone test. Exceptions are caught here, so the returned task completes normally.
        /// </summary>
        private async Task SetVolumeAsync()
        {
            try 
            {
                if (activeAudioGroup.IsFolder)
                {
                    await audioGroupController.AdjustVolumeAsync(activeAudioGroup, FilterChildrenFromSpeakerList(activeAudioGroup));
                }
                else
                {
                    if (activeAudioGroup is Zone zone)
                    {
                        // A copy of the speaker list is passed, so the adjustment works on the
                        // list as it was at this moment.
                        await audioGroupController.AdjustVolumeAsync(zone, new List<FQID>(zone.SpeakerList));
                        // Runs only after the adjustment completes; zone and activeAudioGroup are
                        // the same object in this branch.
                        ZoneHandler.UpdateZoneVolume(audioConfiguration, zone,activeAudioGroup);
                    }
                    else
                    {
                        // A single speaker is adjusted by wrapping its own Id in a one-item list.
                        await audioGroupController.AdjustVolumeAsync(activeAudioGroup, new List<FQID>() { activeAudioGroup.Id });
                    }
                }
            } 
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }
        #endregion
    }
}
