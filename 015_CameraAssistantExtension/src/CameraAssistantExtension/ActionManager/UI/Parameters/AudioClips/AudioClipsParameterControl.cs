/*
 * Lets the user configure a PlayAudioClipParameter by picking a destination (an audio target zone
 * or a set of speakers), a clip on that destination and, where the capability exists, a visual
 * profile and custom text. The constructor builds both destination selectors, wires events, and
 * then InitEditing checks whether the parameter's stored audio management mode matches the current
 * one before showing and filling the editors. Every user choice writes straight into the shared
 * parameter object, rebuilds GeneratedName and Description, stamps the current mode and raises
 * RequiresSaving. A destination change also reloads the clip list, which may clear a clip the new
 * destination lacks.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.ActionManager.UI.AudioTargets;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Common;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.AudioClips
{
    /// <summary>
    /// Parameter control for selecting an audio clip from preset clips
    /// </summary>
    [Localizable(false)]
    public partial class AudioClipsParameterControl : UserControl, IParameterControl
    {
        /// <summary>
        /// Both destination selectors are created in code rather than by the designer, and at most
        /// one sits in DestinationSelectionPanel at a time, so Dispose releases them explicitly.
        /// </summary>
        private readonly ZoneSelectionControl zoneSelectionControl;
        private readonly DeviceSelectionControl speakerSelectionControl;
        private readonly PlayAudioClipParameter parameter;
        /// <summary>
        /// Used only on the speaker path, to list the clips stored on the chosen speakers.
        /// </summary>
        private readonly AudioGroupVapixService audioGroupVapixService = new AudioGroupVapixService();
        /// <summary>
        /// Supplies the current audio management mode, which InitEditing compares with the mode
        /// saved in the parameter.
        /// </summary>
        private readonly ICommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();
        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
        private System.Windows.Forms.Label AudioModeWarningLabel;
        private System.Windows.Forms.TableLayoutPanel VisualProfileSelectionPanel;
        private ListParamSelectionControl visualProfileSelection;
        private System.Windows.Forms.TableLayoutPanel ClipSelectionPanel;
        private ListParamSelectionControl clipSelection;
        private System.Windows.Forms.Label customTextLabel;
        private System.Windows.Forms.TextBox customTextTextBox;
        private System.Windows.Forms.TableLayoutPanel paramsEditTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel customTextTblPanel;
        private System.Windows.Forms.Panel DestinationSelectionPanel;
        private System.ComponentModel.IContainer components = null;

        /// <param name="parameter">Bound to a <see cref="PlayAudioClipParameter"/> object</param>
        /// <inheritdoc cref="IParameterControl()"/>
        public AudioClipsParameterControl(IParameter parameter, string description = "")
        {
            // Checked before InitializeComponent so no UI is built for a missing parameter.
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter), @"Parameter cannot be null.");
            }

            InitializeComponent();

            zoneSelectionControl = new ZoneSelectionControl();
            speakerSelectionControl = new DeviceSelectionControl
            {
                DeviceKindName = Resources.AudioClipsDeviceKindSpeaker,
                DeviceKindNamePlural = Resources.AudioClipsDeviceKindSpeakerPlural,
                AllowGroupSelection = false,
                KindFilter = new List<Guid>
                {
                    VideoOS.Platform.Kind.Speaker
                }
            };

            Description = description;
            GeneratedName = Resources.AudioClipsGeneratedName;

            // The constructor requires a PlayAudioClipParameter; any other IParameter type becomes
            // null here.
            this.parameter = parameter as PlayAudioClipParameter;

            // Handlers are attached first, then the editors are shown and filled from the
            // parameter's saved values.
            InitUiAndEvents();
            InitEditing();
        }

        public event EventHandler RequiresSaving;

        public event EventHandler IsCompleteChanged;

        public IParameter Parameter => parameter;

        /// <summary>
        /// Only the clip name counts; a parameter with a clip but no destination still reports
        /// complete.
        /// </summary>
        public bool IsComplete => !string.IsNullOrEmpty(parameter?.ClipName);

        public string GeneratedName { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Built fresh on every read, so it always reflects the current clip name.
        /// </summary>
        public Dictionary<string, string> TrackingProperties => new()
        {
            { "AudioClipName", parameter?.ClipName ?? string.Empty },
        };

        /// <summary>
        /// Reports 0 when the parameter or its speaker list is null.
        /// </summary>
        public Dictionary<string, double> TrackingMetrics => new()
        {
            { "SpeakerCount", (parameter?.Speakers?.Count).GetValueOrDefault() },
        };

        /// <summary>
        /// Empty when nothing is selected or the selected object is not an IAudioTargetClip.
        /// </summary>
        private string AudioClipName => (clipSelection.SelectedParamObject as IAudioTargetClip)?.Name ?? string.Empty;

        private void InitUiAndEvents()
        {
            clipSelection.ListIcon = ImageManipulator.Colorize(Resources.Note_24x24, DraraDex.Grey3);
            visualProfileSelection.ListIcon = ImageManipulator.Colorize(Resources.Tv_24x24, DraraDex.Grey3);

            // When login or capability is changed, this control event must be fired to re-init all UI control
            AudioTargetClientManager.ModeChanged += AudioTargetClientManager_ModeChanged;

            zoneSelectionControl.ZoneSelected += DestinationSelected;

            // Exceptions from selection handling are sent to the tracker instead of escaping into
            // the WinForms event loop.
            clipSelection.ListItemSelected += (_, _) =>
            {
                try
                {
                    AudioClipSelected();
                }
                catch (Exception ex)
                {
                  Tracker.Instance.TrackException(ex);
                }
            };
            speakerSelectionControl.DevicesSelected += DestinationSelected;

            // Forwards clicks on the speaker selector as clicks on this control.
            speakerSelectionControl.Click += (o, e) => OnClick(e);

            // A manual refresh passes false, so the saved clip is kept even if the destination no
            // longer lists it.
            clipSelection.RefreshList += (_, _) => ReloadAudioClipListAsync(false).Track(Tracker.Instance, "Refresh audio clip list");

            visualProfileSelection.ListItemSelected += (_, _) =>
            {
                try
                {
                    VisualProfileSelected();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
            visualProfileSelection.RefreshList += (_, _) =>
            {
                try
                {
                    ReloadVisualProfileList();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
        }

        private void InitEditing()
        {
            // A parameter with no saved mode counts as supported. For example, a parameter saved
            // under Legacy while the current mode is Edge shows only the warning label, hides all
            // editors and skips InitParameterEditControls.
            var isTargetSupportedInCurrentMode = parameter.AudioManagementMode is null || parameter.AudioManagementMode == commonAudioConfigService.AudioManagementMode;
            AudioModeWarningLabel.Visible = !isTargetSupportedInCurrentMode;
            ClipSelectionPanel.Visible = isTargetSupportedInCurrentMode;
            DestinationSelectionPanel.Visible = isTargetSupportedInCurrentMode;
            // The visual profile and custom text editors also need the VisualProfiles capability.
            VisualProfileSelectionPanel.Visible = isTargetSupportedInCurrentMode && SupportsVisualProfiles();
            customTextTblPanel.Visible = isTargetSupportedInCurrentMode && SupportsVisualProfiles();
            if (isTargetSupportedInCurrentMode)
            {
                InitParameterEditControls();
            }
        }

        private void InitParameterEditControls()
        {
            // Cleared first because ModeChanged can run this again, and without clearing a second
            // selector would be added.
            DestinationSelectionPanel.Controls.Clear();

            // The saved values choose the selector: a target id selects the zone selector, saved
            // speakers select the speaker selector, and only a blank parameter falls back to the
            // current mode.
            if (!string.IsNullOrEmpty(parameter?.AudioTargetId))
            {
                // Show source audio target
                try
                {
                    DestinationSelectionPanel.Controls.Add(zoneSelectionControl);
                    // Matches by Id; if the target no longer exists, SelectedAudioTarget is set to
                    // null.
                    zoneSelectionControl.SelectedAudioTarget = AudioTargetClientManager.Instance.GetAllAudioTargets()
                        .FirstOrDefault(z => z.Id.Equals(parameter.AudioTargetId));
                }
                catch (SerializationException ex) when (ex.Message.Contains("CameraAssistantExtension.AudioEdge"))
                {
                    // Only serialization errors whose message names the AudioEdge type are shown
                    // as a warning and logged; any other exception propagates to the caller.
                    ShowAudioEdgeErrorMessageBox();
                    Log.Error("Error when fetching audio edge zone", ex);
                }
            }
            else if (parameter?.Speakers?.Any() == true)
            {
                // Show source audio targets
                DestinationSelectionPanel.Controls.Add(speakerSelectionControl);
                speakerSelectionControl.SelectedDeviceFqids = parameter?.Speakers;
            }
            else
            {
                try
                {
                    // New audio source target selection for new audio clip creation
                    switch (commonAudioConfigService.AudioManagementMode)
                    {
                        // Edge and Pro both choose zones; Legacy chooses individual speakers.
                        case AudioManagementMode.Edge:
                        case AudioManagementMode.Pro:
                            DestinationSelectionPanel.Controls.Add(zoneSelectionControl);
                            break;
                        case AudioManagementMode.Legacy:
                            DestinationSelectionPanel.Controls.Add(speakerSelectionControl);
                            break;
                        default:
                            // This exception is not caught by the filter below, so it reaches the
                            // constructor or the ModeChanged handler, which tracks it.
                            throw new NotSupportedException("This audio management mode is not supported.");
                    }
                }
                catch (SerializationException ex) when (ex.Message.Contains("CameraAssistantExtension.AudioEdge"))
                {
                    ShowAudioEdgeErrorMessageBox();
                    Log.Error("Error when setting up UI for new preset creation", ex);
                }
            }

            // Started without awaiting; Track reports any failure of the load.
            _ = ReloadAudioClipListAsync(false).Track(Tracker.Instance, "Load audio clip list");
            ReloadVisualProfileList();
            customTextTextBox.Text = parameter.CustomText;
        }

        private void AudioClipSelected()
        {
            // A cleared selection leaves the parameter unchanged.
            if (clipSelection.SelectedParamValue is not null)
            {
                // Check for first time setting clip name - complete status change
                var oldClip = parameter.ClipName;
                parameter.ClipName = (string)clipSelection.SelectedParamValue;

                GenerateNameAndDescription();
                // Stamps the mode in force when the choice was made, so a later InitEditing can
                // detect a mode mismatch.
                parameter.AudioManagementMode = AudioTargetClientManager.Mode;
                RequiresSaving?.Invoke(this, EventArgs.Empty);

                // IsCompleteChanged fires only on the first move from no clip to a clip, not when
                // one clip replaces another.
                if (oldClip is null && parameter.ClipName is not null)
                {
                    IsCompleteChanged?.Invoke(this, EventArgs.Empty);
                }

                // Reloaded so the profile list and its selection stay in step with the new clip
                // choice.
                ReloadVisualProfileList();
            }
        }

        private bool SupportsVisualProfiles()
        {
            return AudioTargetClientManager.Instance.Capabilities.HasFlag(AudioTargetCapabilities.VisualProfiles);
        }

        private void ReloadVisualProfileList()
        {
            // Only the profile panel is hidden here; the custom text panel's visibility is set in
            // InitEditing.
            if (!SupportsVisualProfiles())
            {
                VisualProfileSelectionPanel.Visible = false;
                return;
            }

            // Speaker destinations have no audio target id, so their profile list is shown as
            // empty.
            if (string.IsNullOrEmpty(parameter?.AudioTargetId))
            {
                visualProfileSelection.Status = ParameterListStatus.EmptyList;
                return;
            }

            // The default entry always comes first, then profiles sorted by name; profiles named B
            // and A give Default, A, B.
            var items = new List<ParameterListItem>
            {
                new VisualProfilesParameterListItem(Resources.AudioClipsVisualProfileDefault)
            };
            items.AddRange(AudioTargetClientManager.Instance.GetVisualProfiles()
                .OrderBy(profile => profile.Name)
                .Select(profile => new VisualProfilesParameterListItem(profile)));

            visualProfileSelection.SetParamListItems(items);
            // Reselects the saved profile id in the refreshed list.
            visualProfileSelection.SelectedParamValue = parameter.VisualProfileId;
        }

        private void VisualProfileSelected()
        {
            // Any selected value that is not a boxed int is stored as null.
            parameter.VisualProfileId = visualProfileSelection.SelectedParamValue as int?;

            GenerateNameAndDescription();
            parameter.AudioManagementMode = AudioTargetClientManager.Mode;
            RequiresSaving?.Invoke(this, EventArgs.Empty);
        }

        private void GenerateNameAndDescription()
        {
            string destination = string.Empty;

            // A zone destination uses the selected target's name; for speakers, three saved
            // speakers give the speaker-count resource formatted with 3; with neither, the
            // destination stays empty.
            if (!string.IsNullOrEmpty(parameter?.AudioTargetId))
            {
                destination = zoneSelectionControl.SelectedAudioTarget?.Name;
            }
            else if (parameter?.Speakers?.Any() == true)
            {
                destination = string.Format(Resources.AudioClipsDescriptionSpeakers, parameter.Speakers.Count);
            }

            // Both strings are rebuilt from scratch on each call, so the appended segments below
            // never accumulate.
            GeneratedName = string.Format(Resources.AudioClipsDescriptionClipOnSpeaker, AudioClipName, destination);
            Description = string.Format(Resources.AudioClipsDescriptionFull, AudioClipName, destination);

            // Extra segments are added only with the VisualProfiles capability, each prefixed by a
            // '|' separator.
            if (SupportsVisualProfiles())
            {
                if (visualProfileSelection.SelectedParamObject is not null)
                {
                    Description +=
                        "|" + string.Format(Resources.AudioClipsDescriptionVisualProfile,
                            ((AudioVisualProfile)visualProfileSelection.SelectedParamObject).Name);
                }
                if (!string.IsNullOrEmpty(customTextTextBox.Text))
                {
                    Description +=
                        "|" + string.Format(Resources.AudioClipsDescriptionCustomText,
                            customTextTextBox.Text);
                }
            }
        }

        /// <summary>
        /// Lists the clips of the chosen destination: the audio target's clips, or the clips on the
        /// chosen speakers, and selects the preset's clip. After a destination change a clip the new
        /// destination doesn't have is no longer the preset's clip.
        /// </summary>
        private async Task ReloadAudioClipListAsync(bool destinationChanged)
        {
            // All changes to clipSelection go through InvokeIfRequired so they run on the
            // control's thread.
            UpdateStatus(ParameterListStatus.Loading);
            try
            {
                IList<IAudioTargetClip> clips = new List<IAudioTargetClip>();
                if (!string.IsNullOrEmpty(parameter?.AudioTargetId))
                {
                    // The zone selector's current choice wins; the lookup by saved id covers a
                    // selector that has no selection yet.
                    var target = zoneSelectionControl.SelectedAudioTarget
                        ?? AudioTargetClientManager.Instance.GetAllAudioTargets().FirstOrDefault(t => t.Id == parameter.AudioTargetId);
                    // No matching target leaves the list empty rather than failing.
                    if (target != null)
                    {
                        clips = await AudioTargetClientManager.Instance.ListMediaClipsAsync(target);
                    }
                }
                else if (parameter?.Speakers?.Any() == true)
                {
                    // Speaker clips are wrapped so both destination kinds share the
                    // IAudioTargetClip list below.
                    clips = (await audioGroupVapixService.ListClipsOnSpeakersAsync(parameter.Speakers))
                        .Select(clip => new CgiAudioTargetClip(clip)).Cast<IAudioTargetClip>().ToList();
                }

                InvokeHelper.InvokeIfRequired(clipSelection, () =>
                {
                    clipSelection.SetParamListItems(clips.OrderBy(c => c.Name)
                        .Select(c => new AudioClipsParameterListItem(c)).Cast<ParameterListItem>().ToList());
                    // Set before the check below, so the saved clip is reselected if the new list
                    // still has it.
                    clipSelection.SelectedParamValue = parameter.ClipName;

                    // For example, if the saved clip is not in the new destination's list after a
                    // destination change, ClipName is cleared, IsComplete turns false and
                    // listeners are told.
                    if (destinationChanged && parameter.ClipName != null && clips.All(c => c.Name != parameter.ClipName))
                    {
                        parameter.ClipName = null;
                        IsCompleteChanged?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure in listing or in marshalling shows the Error status instead of a
                // stale list.
                Log.Error("Error when listing the audio clips", ex);
                UpdateStatus(ParameterListStatus.Error);
            }
        }

        private void UpdateStatus(ParameterListStatus status) => InvokeHelper.InvokeIfRequired(clipSelection, () =>
        {
            clipSelection.Status = status;
        });

        private void DestinationSelected(object sender, EventArgs e)
        {
            if (sender == zoneSelectionControl)
            {
                // Assumes the zone selector has a target whenever it raises ZoneSelected.
                parameter.AudioTargetId = zoneSelectionControl.SelectedAudioTarget.Id;
            }
            else if (sender == speakerSelectionControl)
            {
                // The existing list is refilled in place rather than replaced.
                parameter.Speakers.Clear();
                parameter.Speakers.AddRange(speakerSelectionControl.SelectedDeviceFqids);
            }

            // Raised on every destination change; the reload below may clear the clip and raise it
            // again.
            IsCompleteChanged?.Invoke(this, EventArgs.Empty);

            // Refresh clips
            _ = ReloadAudioClipListAsync(true).Track(Tracker.Instance, "Load audio clip list");
        }

        private void ShowAudioEdgeErrorMessageBox()
        {
            MessageBox.Show(Resources.AudioEdgeReferSpeakerManagerToReset, Resources.AudioEdgeConfigurationBroken, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void AudioTargetClientManager_ModeChanged(object sender, EventArgs e)
        {
            try
            {
                // A mode or login change rebuilds visibility and editors from the parameter;
                // failures are only tracked.
                InitEditing();
            }
            catch (Exception ex)
            {
              Tracker.Instance.TrackException(ex, "Audio Management Mode Refresh");
            }
        }

        private void CustomTextTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender == customTextTextBox)
                {
                    // Runs on every keystroke, so each character updates the parameter, rebuilds
                    // the description and requests a save.
                    parameter.CustomText = customTextTextBox.Text;

                    GenerateNameAndDescription();
                    parameter.AudioManagementMode = AudioTargetClientManager.Mode;
                    RequiresSaving?.Invoke(this, EventArgs.Empty);
                }

            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Custom text TextBox leave");
            }
        }

        private void CustomTextTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                // Enter moves focus to the label, which takes it out of the text box.
                if (sender == customTextTextBox && e.KeyCode == Keys.Return)
                {
                    customTextLabel.Focus();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Press enter in custom text textbox");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                // Removes the static subscription made in InitUiAndEvents.
                AudioTargetClientManager.ModeChanged -= AudioTargetClientManager_ModeChanged;
                // The selectors are created in code and may not be in any Controls collection, so
                // they are disposed here.
                speakerSelectionControl?.Dispose();
                zoneSelectionControl?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioClipsParameterControl));
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.AudioModeWarningLabel = new System.Windows.Forms.Label();
            this.paramsEditTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.DestinationSelectionPanel = new System.Windows.Forms.Panel();
            this.ClipSelectionPanel = new System.Windows.Forms.TableLayoutPanel();
            this.VisualProfileSelectionPanel = new System.Windows.Forms.TableLayoutPanel();
            this.customTextTblPanel = new System.Windows.Forms.TableLayoutPanel();
            this.customTextLabel = new System.Windows.Forms.Label();
            this.customTextTextBox = new System.Windows.Forms.TextBox();
            this.clipSelection = new ListParamSelectionControl();
            this.visualProfileSelection = new ListParamSelectionControl();
            this.MainLayoutPanel.SuspendLayout();
            this.paramsEditTableLayoutPanel.SuspendLayout();
            this.ClipSelectionPanel.SuspendLayout();
            this.VisualProfileSelectionPanel.SuspendLayout();
            this.customTextTblPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Controls.Add(this.AudioModeWarningLabel, 0, 0);
            this.MainLayoutPanel.Controls.Add(this.paramsEditTableLayoutPanel, 0, 1);
            this.MainLayoutPanel.Name = "MainLayoutPanel";
            // 
            // AudioModeWarningLabel
            // 
            resources.ApplyResources(this.AudioModeWarningLabel, "AudioModeWarningLabel");
            this.AudioModeWarningLabel.AutoEllipsis = true;
            this.AudioModeWarningLabel.Name = "AudioModeWarningLabel";
            // 
            // paramsEditTableLayoutPanel
            // 
            resources.ApplyResources(this.paramsEditTableLayoutPanel, "paramsEditTableLayoutPanel");
            this.paramsEditTableLayoutPanel.Controls.Add(this.DestinationSelectionPanel, 0, 0);
            this.paramsEditTableLayoutPanel.Controls.Add(this.ClipSelectionPanel, 0, 1);
            this.paramsEditTableLayoutPanel.Controls.Add(this.VisualProfileSelectionPanel, 0, 2);
            this.paramsEditTableLayoutPanel.Controls.Add(this.customTextTblPanel, 0, 3);
            this.paramsEditTableLayoutPanel.Name = "paramsEditTableLayoutPanel";
            // 
            // DestinationSelectionPanel
            // 
            resources.ApplyResources(this.DestinationSelectionPanel, "DestinationSelectionPanel");
            this.DestinationSelectionPanel.Name = "DestinationSelectionPanel";
            // 
            // ClipSelectionPanel
            // 
            resources.ApplyResources(this.ClipSelectionPanel, "ClipSelectionPanel");
            this.ClipSelectionPanel.Controls.Add(this.clipSelection, 0, 0);
            this.ClipSelectionPanel.Name = "ClipSelectionPanel";
            // 
            // VisualProfileSelectionPanel
            // 
            resources.ApplyResources(this.VisualProfileSelectionPanel, "VisualProfileSelectionPanel");
            this.VisualProfileSelectionPanel.Controls.Add(this.visualProfileSelection, 0, 0);
            this.VisualProfileSelectionPanel.Name = "VisualProfileSelectionPanel";
            // 
            // customTextTblPanel
            // 
            resources.ApplyResources(this.customTextTblPanel, "customTextTblPanel");
            this.customTextTblPanel.Controls.Add(this.customTextLabel, 0, 0);
            this.customTextTblPanel.Controls.Add(this.customTextTextBox, 0, 1);
            this.customTextTblPanel.Name = "customTextTblPanel";
            // 
            // customTextLabel
            // 
            resources.ApplyResources(this.customTextLabel, "customTextLabel");
            this.customTextLabel.Name = "customTextLabel";
            // 
            // customTextTextBox
            // 
            resources.ApplyResources(this.customTextTextBox, "customTextTextBox");
            this.customTextTextBox.Name = "customTextTextBox";
            this.customTextTextBox.TextChanged += new System.EventHandler(this.CustomTextTextBox_TextChanged);
            this.customTextTextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.CustomTextTextBox_PreviewKeyDown);
            // 
            // clipSelection
            // 
            resources.ApplyResources(this.clipSelection, "clipSelection");
            this.clipSelection.BackColor = System.Drawing.Color.White;
            this.clipSelection.ListIcon = ((System.Drawing.Image)(resources.GetObject("clipSelection.ListIcon")));
            this.clipSelection.ListItemType = "audio clip";
            this.clipSelection.ListItemTypePlural = "audio clips";
            this.clipSelection.Name = "clipSelection";
            this.clipSelection.SelectedParamValue = null;
            this.clipSelection.Status = ParameterListStatus.NotInitialized;
            // 
            // visualProfileSelection
            // 
            resources.ApplyResources(this.visualProfileSelection, "visualProfileSelection");
            this.visualProfileSelection.BackColor = System.Drawing.Color.White;
            this.visualProfileSelection.ListIcon = ((System.Drawing.Image)(resources.GetObject("visualProfileSelection.ListIcon")));
            this.visualProfileSelection.ListItemType = "visual profile";
            this.visualProfileSelection.ListItemTypePlural = "visual profiles";
            this.visualProfileSelection.Name = "visualProfileSelection";
            this.visualProfileSelection.SelectedParamValue = null;
            this.visualProfileSelection.Status = ParameterListStatus.NotInitialized;
            // 
            // AudioClipsParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.MainLayoutPanel);
            this.Name = "AudioClipsParameterControl";
            this.MainLayoutPanel.ResumeLayout(false);
            this.paramsEditTableLayoutPanel.ResumeLayout(false);
            this.paramsEditTableLayoutPanel.PerformLayout();
            this.ClipSelectionPanel.ResumeLayout(false);
            this.ClipSelectionPanel.PerformLayout();
            this.VisualProfileSelectionPanel.ResumeLayout(false);
            this.VisualProfileSelectionPanel.PerformLayout();
            this.customTextTblPanel.ResumeLayout(false);
            this.customTextTblPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
