/*
 * Shows one audio edge zone: its toolbar bar, its associated cameras, and the media clips of the
 * zone's audio group. Init loads the audio configuration and looks up the group by zone id. Only a
 * found group is registered with the controller and gets its media list set up. SetupMediaClipSync
 * and RefreshMediaList both read activeAudioGroup and audioConfiguration, so until Init finds a
 * group, setup and refresh do nothing. Button icons start tinted Grey8 and switch to Grey6 while
 * hovered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Properties;
using System.Drawing;
using CameraAssistantExtension.Speaker.AudioEdge.Forms.CameraList;
using Telvonex.OptimizerCommon.Persistence;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.SelectedZone
{
    public partial class SelectedZoneControl : UserControl
    {
        /// <summary>
        /// activeAudioGroup stays null when the zone has no registered group. That turns media
        /// setup and the refresh button into no-ops.
        /// </summary>
        private Common.AudioGroupController audioGroupController = new AudioGroupController();
        private AudioGroup activeAudioGroup;
        private AudioConfiguration audioConfiguration;
        private readonly AudioConfigurationService audioConfigService = new AudioConfigurationService();

        public SelectedZoneControl()
        {
            InitializeComponent();

            cameraListBoxControl.SelectionChanged += CameraListBoxControl_SelectionChanged;

            //Default all button images to custom grey color
            for (var i = 0; i < buttonImageList.Images.Count; i++)
            {
                // Every image in the list is replaced by a Grey8-tinted copy, the same tint
                // MouseLeave applies, so buttons start in their resting color.
                buttonImageList.Images[i] = ImageManipulator.Colorize(buttonImageList.Images[i], DraraDex.Grey8);
            }
        }

        private void CameraListBoxControl_SelectionChanged(object sender, EventArgs e)
        {
            // The camera list passes a bool as the sender. Only true enables removal; false or any
            // other sender disables it.
            var enable = sender is bool checkboxState && checkboxState;

            removeCameraButton.Enabled = enable;
        }

        public void Init(AudioEdgeZone zone)
        {
            selectedZoneBarControl1.Initialize(zone);
            cameraListBoxControl.ActiveZone = zone;
            // Loaded before the group lookup because the media setup reads MasterDirectory from
            // it. A zone id with no group yields null here, which skips registration and setup.
            audioConfiguration = audioConfigService.Load();

            activeAudioGroup = SelectedEdgeZoneHelper.GetEdgeZone(zone.Id);
	    
            //If an audio group was registered, then run the setup
            if (activeAudioGroup != null)
            {
                audioGroupController.RegisterAudioGroup(activeAudioGroup);
                SetupMediaClipSync();
            }
        }

        /// <summary>
        /// Returns true whenever a group is active, even when no directory qualifies and the list
        /// stays unfilled. It returns false with no group or after a logged exception. For example,
        /// if MediaDirectory is null and the master directory is missing, nothing loads but the
        /// result is still true.
        /// </summary>
        public bool SetupMediaClipSync()
        {
            try
            {
                if (activeAudioGroup != null)
                {
                    mediaListElementHost.Show();
                    //Only show medialist, if group media directory is valid, or has no directory, and a master directory is present
                    if ((activeAudioGroup.MediaDirectory == null || System.IO.Directory.Exists(activeAudioGroup.MediaDirectory))){
                      // A group with no directory of its own falls back to the master directory,
                      // which must exist. A group directory that does not exist leaves the list
                      // untouched.
                      if(activeAudioGroup.MediaDirectory == null) {
                        if (System.IO.Directory.Exists(audioConfiguration.MasterDirectory)) {
                          mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                          RefreshMediaList();
                        }
                      }
                      else {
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
        /// Repeats the directory check of SetupMediaClipSync, then shows the loader over the list
        /// and starts an asynchronous fill from the controller and group.
        /// </summary>
        void RefreshMediaList() {
          try {
            //Only show medialist, if group media directory is valid, or has no directory, and a master directory is present
            if ((activeAudioGroup.MediaDirectory == null || System.IO.Directory.Exists(activeAudioGroup.MediaDirectory))){
              if(activeAudioGroup.MediaDirectory == null) {
                if (System.IO.Directory.Exists(audioConfiguration.MasterDirectory)) {
                  // The loader is brought to the front so it covers the list while the fill runs.
                  MediaLoader.Visible = true;
                  MediaLoader.BringToFront();
                  mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                  // The continuation may not run on the UI thread, so the loader is hidden through
                  // BeginInvoke, and only if the control still has a window handle. On a fault the
                  // loader stays visible and the inner exception is logged.
                  mediaListUserControl1.PopulateMediaListAsync(audioGroupController, activeAudioGroup).ContinueWith(a => {
                    if (a.IsFaulted){
                      Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                    }
                    else {
                      if (IsHandleCreated){  
                        MediaLoader.BeginInvoke((MethodInvoker) (() => MediaLoader.Visible = false));
                      }
                    }
                  });
                }
              }
              else {
                MediaLoader.Visible = true;
                MediaLoader.BringToFront();
                mediaListUserControl1.SetAudioConfiguration(audioConfiguration);
                mediaListUserControl1.PopulateMediaListAsync(audioGroupController, activeAudioGroup).ContinueWith(a => {
                  if (a.IsFaulted) {
                    Tracker.Instance.TrackError("Medialist Populate List", a.Exception.InnerException);
                  }
                  else {
                    if (IsHandleCreated) {
                      MediaLoader.BeginInvoke((MethodInvoker) (() => MediaLoader.Visible = false));
                    }
                  }
                });
              }
            }
          }
          catch (Exception e) {
            Tracker.Instance.TrackException(e);
          }
        }

        private void AddCameraButton_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Associate Camera");
                cameraListBoxControl.OpenCameraPickerDialog();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void Button_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // A null sender is ignored, and a sender that is not a button changes nothing.
                if (sender == null)
                {
                    return;
                }

                // Each hover event tints the button's current image rather than a stored original:
                // Grey6 on enter, Grey8 on leave.
                if (sender is Button button)
                {
                    //Highlight-colorize icon
                    button.Image = ImageManipulator.Colorize(button.Image, DraraDex.Grey6);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;
                }

                if (sender is Button button)
                {
                    //Reset icon to default
                    button.Image = ImageManipulator.Colorize(button.Image, DraraDex.Grey8);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void DirectoryButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the master directory through the shell. Only a Win32Exception is handled
                // here, by showing the no-media-folder error box.
                Process.Start(audioConfiguration.MasterDirectory);
            }
            catch (Win32Exception)
            {
                MessageBox.Show(Resources.NoMediaFolderMessage,
                    Resources.NoMediaFolderCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Refresh re-runs the whole setup, so it does nothing while no group is active.
                SetupMediaClipSync();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void RemoveCameraButton_Click(object sender, EventArgs e)
        {
            // Removal is left to the camera list. The button's enabled state follows the bool that
            // the list reports through SelectionChanged.
            cameraListBoxControl.RemoveCameras();
        }
    }
}
