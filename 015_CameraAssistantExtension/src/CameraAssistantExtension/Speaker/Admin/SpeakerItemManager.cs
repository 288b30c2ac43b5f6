/*
 * Drives the admin detail view for speaker configuration. GenerateDetailUserControl builds the
 * editor control only when no restart is pending and the stored configuration version is correct.
 * ValidateAndSaveUserControl writes that control's configuration back through
 * AudioConfigurationService. Close sends counts from the stored configuration to the tracker and
 * then disposes the control. All three share the userControl field: while it is null, saving does
 * nothing and Close only forces a garbage collection.
 */
using VideoOS.Platform.Admin;

using System.Windows.Forms;
using System;
using System.Collections.Generic;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Admin.Forms;

using VideoOS.Platform;
using CameraAssistantExtension.Speaker.Common.Config;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;

namespace CameraAssistantExtension.Speaker.Admin
{
    class SpeakerItemManager : ItemManager, IDisposable
    {
        /// <summary>
        /// Assigned only when a control is built for a correct configuration version, and reset to
        /// null by Close.
        /// </summary>
        private SpeakerConfigUserControl userControl;        
        private bool disposedValue = false; // För att upptäcka överflödiga samtal
        /// <summary>
        /// With hasAlreadyShownRestartDialog, this makes each of the two notices appear at most
        /// once per manager instance.
        /// </summary>
        private bool shownOldConfigDialog = false;
        /// <summary>
        /// Fixed at construction and never changed, so when true no control is ever built by this
        /// instance.
        /// </summary>
        private bool speakerManagerRequiresRestart;
        private bool hasAlreadyShownRestartDialog;

        public SpeakerItemManager(bool speakerManagerRequiresRestart)
        {            
            this.speakerManagerRequiresRestart = speakerManagerRequiresRestart;
        }

        public override UserControl GenerateDetailUserControl()
        {
            AudioConfigurationService audioConfigurationService = new AudioConfigurationService();

            try
            {
                if (speakerManagerRequiresRestart)
                {
                    if (!hasAlreadyShownRestartDialog)
                    {
                        InfoDisplay display = new InfoDisplay("First time usage of Speaker Manager requires a restart of XProtect Management Client");
                        display.ShowDialog();
                        hasAlreadyShownRestartDialog = true;
                    }
                    // This is always null here, because the field is only assigned on paths after
                    // this branch.
                    return userControl;
                }

                // On a wrong version no control is built, and the method returns the field
                // unchanged after warning at most once.
                if (!audioConfigurationService.IsConfigurationVersionCorrect())
                {
                    if (!shownOldConfigDialog)
                    {
                        shownOldConfigDialog = true;
                        MessageBox.Show(Properties.Resources.OldConfigurationText, Properties.Resources.OldConfigurationTitle, MessageBoxButtons.OK);
                    }                      
                }
                else
                {
                    userControl = new SpeakerConfigUserControl();
                    userControl.ConfigurationChangedByUser += new EventHandler(ConfigurationChangedByUserHandler);
                }
                
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Speaker Config Load Failed", e);
                // Any failure while checking or building lets the user choose to reset the stored
                // configuration.
                DialogResult result = MessageBox.Show(Properties.Resources.GenerateDetailUserControl + Properties.Resources.DoYouWantToContinue, Properties.Resources.DeleteConfiguration, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // Passes null to Save and recurses. Each Yes that meets another failure
                    // prompts again, and No falls through to return the field.
                    audioConfigurationService.Save(null);
                    return GenerateDetailUserControl();
                }
                
            }
            return userControl;
        }

        public override void Close()
        {
            if (userControl != null)
            {
                try
                {
                    AudioConfigurationService speakerConfigurationService = new AudioConfigurationService();

                    AudioConfiguration speakerScriptConfiguration = speakerConfigurationService.Load();

                    Dictionary<string, double> dicValues = new Dictionary<string, double>();
                    double speakerCount = 0, folderCount = 0, zoneCount = 0;

                    // A group with exactly one speaker counts as a speaker, and any other group,
                    // including an empty one, counts as a folder. ZoneCount is the largest zone
                    // list, not a sum: groups with 1, 3 and 0 speakers and 2, 5 and 0 zones give
                    // 1, 2 and 5.
                    foreach (AudioGroup speakerGroup in speakerScriptConfiguration.FolderToAudioGroupMap.Values)
                    {
                        if (speakerGroup.SpeakerList.Count == 1)
                            speakerCount++;
                        else
                            folderCount++;

                        if (speakerGroup.ZoneList.Count > zoneCount)
                            zoneCount = speakerGroup.ZoneList.Count;
                    }

                    dicValues.Add("SpeakerCount", speakerCount);
                    dicValues.Add("FolderCount", folderCount);
                    dicValues.Add("ZoneCount", zoneCount);
                    Tracker.Instance.TrackEvent("SpeakerConfiguration closed", new Dictionary<string, string>(), dicValues);
                }
                catch (Exception e) { Tracker.Instance.TrackException(e); };
                userControl.Dispose();
                userControl = null;
            }

            // Runs whether or not a control existed.
            GC.Collect();
        }

        public override bool ValidateAndSaveUserControl()
        {
            if (userControl != null)
            {
                AudioConfigurationService audioConfigurationService = new AudioConfigurationService();

                try
                {
                    // Saves whatever the control currently holds. Without a control, nothing is
                    // saved and true is returned.
                    audioConfigurationService.Save(userControl.AudioConfiguration);
                }
                catch (Exception e)
                {
                    // A save conflict caused by another client's newer setting is shown to the
                    // user; all other save errors are tracked, shown and reported as a failure.
                    if (e.Message.Contains("A newer version of the custom setting exists on the server."))
                    {
                        // This conflict path still returns true below, even though Save threw.
                        MessageBox.Show(Properties.Resources.ValidateAndSaveUserControl, Properties.Resources.SimultaneousUsage, MessageBoxButtons.OK);
                    }
                    else
                    {
                        Tracker.Instance.TrackError("Speaker Config Save Failed", e);
                        MessageBox.Show(e.Message);
                        return false;
                    }
                }
            }
            // Success is reported unless a save error other than a conflict occurred.
            return true;
        }

        /// <summary>
        /// The flag turns repeated calls into no-ops, and the control is only disposed when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (userControl != null)
                        userControl.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Releases the control through the disposing path but leaves the field set.
            Dispose(true);
        }
    }
}
