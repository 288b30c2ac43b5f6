/*
 * Hosts one of three audio management views (Pro, Edge or Legacy) in a single panel and lets the
 * user switch between them. The constructor first runs the one-time mode selection prompt, then
 * reads the stored mode and builds the matching view through InitSpeakerManager; known load
 * failures end in an error view in the panel or a dialog instead. Every view raises a mode-change
 * request that is routed to OnAudioManagementModeRequest, which confirms the choice, stores it and
 * rebuilds the panel. For the Legacy view, TrySaveLegacyConfig saves its configuration, and
 * SaveMetrics reports usage figures and then releases the view, so saving has to come before
 * metrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.UI.Wpf.Controls.InfoUserControl;
using CameraAssistantExtension.Speaker.AudioEdge.Forms;
using CameraAssistantExtension.Speaker.Common.Base;
using CameraAssistantExtension.Speaker.Legacy.Forms;
using CameraAssistantExtension.Speaker.Pro;
using VideoOS.ConfigurationApi.ClientService;
using Message = System.Windows.Forms.Message;

namespace CameraAssistantExtension.Speaker;

public partial class SpeakerManagerUserControl : UserControl
{
    /// <summary>
    /// Shared store for the selected mode and the prompt-shown flag, read by the constructor, the
    /// first-time prompt and every mode change.
    /// </summary>
    private readonly ICommonAudioConfigurationService commonAudioConfigService;
    /// <summary>
    /// These hold the most recently created view of each kind so Dispose can release them;
    /// speakerConfigUserControl is also checked elsewhere to tell whether a Legacy view is active.
    /// </summary>
    private AudioManagerProWrapperUserControl audioManagerProWrapperUserControl;
    private AudioManagerEdgeControl audioManagerEdgeControl;
    private SpeakerConfigUserControl speakerConfigUserControl;
    private readonly bool speakerManagerRequiresRestart;
    /// <summary>
    /// Together with speakerManagerRequiresRestart, this limits the Legacy restart notice to the
    /// first Legacy load of this instance, including reloads after a mode switch or a configuration
    /// reset.
    /// </summary>
    private bool hasAlreadyShownRestartDialog;
    private readonly EventHandler configChangedByUserHandler;
    /// <summary>
    /// Limits the outdated-configuration message to one showing per instance; later Legacy loads
    /// with a wrong version just leave the panel empty.
    /// </summary>
    private bool shownOldConfigDialog = false;

    public SpeakerManagerUserControl(bool legacyModeRequiresRestart, EventHandler configChangedHandler)
    {
        InitializeComponent();
        speakerManagerRequiresRestart = legacyModeRequiresRestart;
        configChangedByUserHandler = configChangedHandler;

        IAudioEdgeConfigurationService audioEdgeConfigService = new AudioEdgeConfigurationService();
        commonAudioConfigService = new CommonAudioConfigurationService();

        try
        {
            // The prompt must run before the mode is read on the next line, because a confirmed
            // choice in it overwrites the stored mode.
            FirstTimeUseAudioModeSelectionPrompt();
            InitSpeakerManager(commonAudioConfigService.AudioManagementMode);
        }
        catch (System.Runtime.Serialization.SerializationException ex) when (ex.Message.Contains("CameraAssistantExtension.AudioEdge"))
        {
            // The namespace of the config classes have changed, this new name changing may break existing Audio Edge configs. To avoid this problem, the configs need to be cleared and new ones written.
            // This problem has been caught by a serialization exception which the old DLL does not like. This problem may cause other exceptions in the future which then should also be caught here.
            Log.Error("Audio Edge configuration exist in database with old namespace.", ex);

            // Yes discards the stored Edge configuration and reopens in Edge mode; No leaves only
            // a warning message in the panel, so no view is built and the stored data is left as
            // it is.
            DialogResult result = MessageBox.Show(
                Properties.Resources.AudioEdgeConfigurationBrokenModalMessage,
                Properties.Resources.AudioEdgeConfigurationBrokenModalTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                audioEdgeConfigService.ResetAudioEdgeConfiguration();
                // The mode is stored as Edge as well, so later loads open the reset Edge view
                // directly instead of whatever mode was stored before.
                commonAudioConfigService.AudioManagementMode =
                    AudioManagementMode.Edge;
                InitSpeakerManager(AudioManagementMode.Edge);
            }
            else
            {
                MessageUserControl errorDialog = new(Properties.Resources.AudioEdgeConfigurationBrokenMessage, Properties.Resources.Warning_32x32)
                {
                    Dock = DockStyle.Fill
                };
                panel1.Controls.Add(errorDialog);
            }
        }
        catch (MilestoneItemStoreServiceException ex)
        {
            // A store access failure leaves an explanatory view in the panel, with the exception
            // message formatted into the description, instead of any speaker view.
            Log.Error("Error when loading the audio config store", ex);
            ShowErrorMessageInPanel(
                Properties.Resources.SpeakerManagerConfigLoadErrorTitle,
                string.Format(
                    Properties.Resources.SpeakerManagerConfigLoadErrorDescription,
                    ex.Message));
        }
        catch (Telvonex.OptimizerCommon.Persistence.IncompatibleVersionException ex)
        {
            // A stored common configuration from an incompatible version gets a fixed database
            // error view; no reset or mode switch is offered on this path.
            Log.Error("Common Audio Config in database not compatible with this version", ex);
            ShowErrorMessageInPanel(
                Properties.Resources.SpeakerManagerDatabaseErrorTitle,
                Properties.Resources.SpeakerManagerDatabaseErrorDescription);
        }
    }

    /// <summary>
    /// Saves the configuration currently edited in the Legacy view and does nothing when no Legacy
    /// view exists. It returns true on every path that completes, including the concurrent-edit
    /// case, while any other exception from Save reaches the caller.
    /// </summary>
    public bool TrySaveLegacyConfig()
    {
        if (speakerConfigUserControl != null)
        {
            AudioConfigurationService audioConfigService = new AudioConfigurationService();
            try
            {
                audioConfigService.Save(speakerConfigUserControl.AudioConfiguration);
            }
            catch (System.ServiceModel.FaultException<ServerExceptionFault> ex)
                when (ex.Message.Contains("A newer version of the custom setting exists on the server."))
            {
                // The conflict is recognised only by the server message text; the user is told
                // another user changed the setting, and no retry is made.
                MessageBox.Show(
                    Properties.Resources.SpeakerOtherUserError,
                    Properties.Resources.SimultaneousUsage,
                    MessageBoxButtons.OK);
            }
        }
        return true;
    }

    /// <summary>
    /// Reports usage figures for the Legacy configuration and then releases the Legacy view. The
    /// figures come from a fresh Load of the stored configuration, not from the view, so unsaved
    /// edits are not counted. A failure while loading or tracking is reported as an exception event
    /// and does not stop the disposal that follows.
    /// </summary>
    [Localizable(false)]
    public void SaveMetrics()
    {
        if (speakerConfigUserControl != null)
        {
            try
            {
                AudioConfigurationService audioConfigService = new AudioConfigurationService();
                AudioConfiguration audioConfig = audioConfigService.Load();
                var metrics = new Dictionary<string, double>();
                double userSpeakers = 0, userFolders = 0;
                double maxZones = 0;
                // An entry counts as a speaker when its group holds exactly one speaker and as a
                // folder otherwise, including groups with no speakers. ZoneCount is the largest
                // zone list of any group, not a total: groups with (speakers, zones) of (1, 2),
                // (3, 0) and (1, 5) give SpeakerCount 2, FolderCount 1 and ZoneCount 5.
                foreach (var value in audioConfig.FolderToAudioGroupMap.Values)
                {
                    // Count single-speaker groups as a speaker
                    if (value.SpeakerList.Count == 1)
                    {
                        userSpeakers += 1;
                    }
                    else
                    {
                        userFolders += 1;
                    }

                    if (value.ZoneList.Count > maxZones)
                    {
                        maxZones = value.ZoneList.Count;
                    }
                }
                metrics.Add("SpeakerCount", userSpeakers);
                metrics.Add("FolderCount", userFolders);
                metrics.Add("ZoneCount", maxZones);
                Tracker.Instance.TrackEvent("SpeakerConfiguration closed", new Dictionary<string, string>(), metrics);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
            // After this the field is null, so TrySaveLegacyConfig and a later SaveMetrics do
            // nothing until InitSpeakerManager builds a new Legacy view.
            speakerConfigUserControl.Dispose();
            speakerConfigUserControl = null;
        }

        GC.Collect();
    }

    /// <summary>
    /// Replaces the panel content with the view for the given mode and subscribes this control to
    /// that view's mode-change request. The panel is cleared first so only one view is shown at a
    /// time.
    /// </summary>
    private void InitSpeakerManager(AudioManagementMode audioManagementMode)
    {
        panel1.Controls.Clear();

        switch (audioManagementMode)
        {
            case AudioManagementMode.Pro:
            {
                audioManagerProWrapperUserControl = new AudioManagerProWrapperUserControl();
                // The Pro request is raised by the hosted WPF control's view model, reached
                // through the wrapper's property, not by the wrapper itself.
                audioManagerProWrapperUserControl.AudioManagerProWpfUserControl.VM
                    .OnAudioManagementModeRequest += OnAudioManagementModeRequest;
                panel1.Controls.Add(audioManagerProWrapperUserControl);
            }
                break;
            case AudioManagementMode.Edge:
            {
                audioManagerEdgeControl = new AudioManagerEdgeControl();
                audioManagerEdgeControl.OnAudioManagementModeRequest += OnAudioManagementModeRequest;
                panel1.Controls.Add(audioManagerEdgeControl);
            }
                break;
            case AudioManagementMode.Legacy:
            {
                AudioConfigurationService audioConfigService = new AudioConfigurationService();

                try
                {
                    // The restart notice only appears when the constructor was told Legacy mode
                    // needs a restart, and only on the first Legacy load of this instance.
                    if (speakerManagerRequiresRestart && !hasAlreadyShownRestartDialog)
                    {
                        InfoDisplay info = new InfoDisplay(Properties.Resources.SpeakerFirstTimeWarning);
                        info.ShowDialog();
                        hasAlreadyShownRestartDialog = true;
                    }

                    // Only a configuration with the expected version gets an editor; otherwise the
                    // panel stays empty and the outdated-configuration message is shown at most
                    // once.
                    if (audioConfigService.IsConfigurationVersionCorrect())
                    {
                        speakerConfigUserControl = new SpeakerConfigUserControl();
                        panel1.Controls.Add(speakerConfigUserControl);
                        speakerConfigUserControl.OnAudioManagementModeRequest += OnAudioManagementModeRequest;
                        // Edits made in the Legacy view are forwarded to the handler passed to the
                        // constructor.
                        speakerConfigUserControl.ConfigurationChangedByUser +=
                            configChangedByUserHandler.Invoke;
                    }
                    else
                    {
                        if (!shownOldConfigDialog)
                        {
                            shownOldConfigDialog = true;
                            MessageBox.Show(
                                Properties.Resources.OldConfigurationText,
                                Properties.Resources.OldConfigurationTitle,
                                MessageBoxButtons.OK);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this branch, including failures from the dialogs above, is
                    // tracked and leads to an offer to delete the Legacy configuration. Yes saves
                    // a null configuration and rebuilds the Legacy view, which runs this branch
                    // again, so a repeated failure asks the same question again; No leaves the
                    // cleared panel empty.
                    Tracker.Instance.TrackError("Speaker Config Load Failed", ex);
                    DialogResult result = MessageBox.Show(
                        Properties.Resources.SpeakerConfigurationError + Environment.NewLine +
                        Properties.Resources.DoYouWantToContinue, Properties.Resources.DeleteConfiguration,
                        MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        audioConfigService.Save(null);
                        InitSpeakerManager(AudioManagementMode.Legacy);
                    }
                }
            }
                break;
        }

        // This is recorded on every call once the switch finishes. A Legacy load that ended in the
        // old-configuration message or a declined reset is still logged with the requested mode.
        Tracker.Instance.TrackEvent("Loaded SpeakerConfiguration", "AudioManagementMode",
            audioManagementMode.ToString());
    }

    /// <summary>
    /// Runs only until the prompt has been marked as shown. It preselects a mode from the stored
    /// data: an existing Edge configuration selects Edge or Legacy according to
    /// GetLegacyAudioEdgeMode, otherwise an existing Legacy configuration selects Legacy, and with
    /// neither stored Edge stays preselected.
    /// </summary>
    private void FirstTimeUseAudioModeSelectionPrompt()
    {
        IAudioEdgeConfigurationService audioEdgeConfigService = new AudioEdgeConfigurationService();
        AudioConfigurationService audioConfigService = new AudioConfigurationService();

        if (!commonAudioConfigService.ShownAudioManagementModePrompt)
        {
            AudioManagementMode selectedMode = AudioManagementMode.Edge;

            // Determine which audio manager configuration exists (if any are actually saved to database)
            if (audioEdgeConfigService.Exists)
            {
                selectedMode = audioEdgeConfigService.GetLegacyAudioEdgeMode()
                    ? AudioManagementMode.Edge
                    : AudioManagementMode.Legacy;
            }
            else if (audioConfigService.Exists)
            {
                selectedMode = AudioManagementMode.Legacy;
            }

            // A confirmed choice is stored; cancelling keeps the stored mode as it was.
            if (ShowAudioManagementModePrompt(selectedMode, out AudioManagementMode newMode))
            {
                commonAudioConfigService.AudioManagementMode = newMode;
            }

            // The prompt is marked as shown even when the user cancels, so it is not offered again
            // and the stored mode is used from then on.
            commonAudioConfigService.ShownAudioManagementModePrompt = true;
        }
    }

    /// <summary>
    /// Shows the audio management mode selection dialog
    /// </summary>
    /// <param name="selectedMode">The mode selected in the dialog</param>
    /// <param name="newMode">The mode chosen by the user that may differ from the <paramref name="selectedMode"/> parameter</param>
    /// <returns>True if the user selected a mode, otherwise false</returns>
    private bool ShowAudioManagementModePrompt(AudioManagementMode selectedMode, out AudioManagementMode newMode)
    {
        // newMode starts as the preselected mode, so it still holds a defined value when the
        // dialog is cancelled.
        newMode = selectedMode;
        AudioManagementModeSelectionWindow window = new AudioManagementModeSelectionWindow(selectedMode);

        // Setting Owner through the interop helper parents the WPF window to the host process's
        // main window handle, so the dialog stays above it.
        var helper = new System.Windows.Interop.WindowInteropHelper(window)
        {
            Owner = Process.GetCurrentProcess().MainWindowHandle
        };
        // ShowDialog returns a nullable bool. Only true counts as a confirmed choice; false or
        // null leave newMode at selectedMode and return false.
        bool hasSelectedMode = window.ShowDialog() == true;
        if (hasSelectedMode)
        {
            newMode = window.SelectedMode;
        }

        return hasSelectedMode;
    }

    /// <summary>
    /// Shows an error message in the panel for the Speaker Manager
    /// </summary>
    /// <remarks>
    /// This method should be used in situations when the speaker manager cannot be initialized
    /// </remarks>
    /// <param name="title">Error title</param>
    /// <param name="description">Error description</param>
    private void ShowErrorMessageInPanel(string title, string description)
    {
        // The panel is not cleared here; the error view is added and docked to fill it.
        InfoUserControlWinFormsWrapper errorView =
            new InfoUserControlWinFormsWrapper(title, description)
            {
                Dock = DockStyle.Fill
            };
        panel1.Controls.Add(errorView);
    }

    /// <summary>
    /// Change the current Audio Management mode. Will show a warning dialog requiring user confirmation
    /// </summary>
    /// <param name="sender">The object that triggered the event.</param>
    /// <param name="e">A <see cref="AudioManagementModeRequestArgs"/> that indicates the audio manager mode requested to select (other than the current)</param>
    private void OnAudioManagementModeRequest(object sender, AudioManagementModeRequestArgs e)
    {
        // A confirmed choice is stored first, then AudioTargetClientManager is refreshed and the
        // panel is rebuilt, so the new view loads with the new mode already in place. A cancelled
        // prompt changes nothing, and the current view stays.
        try
        {
            if (ShowAudioManagementModePrompt(e.AudioManagementMode, out AudioManagementMode newMode))
            {
                commonAudioConfigService.AudioManagementMode = newMode;
                AudioTargetClientManager.Refresh();
                InitSpeakerManager(newMode);
            }
        }
        catch (MilestoneItemStoreServiceException ex)
        {
            // Store errors from a mode change appear in a modal dialog rather than in the panel,
            // so the current view remains on screen.
            var errorInfo = new InfoDisplay(
                string.Format(
                    Properties.Resources.SpeakerManagerConfigErrorDescription,
                    ex.Message));
            errorInfo.ShowDialog();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // These release whichever view was created last for each mode, since a view cleared from
        // the panel by a mode switch is no longer among its child controls.
        if (disposing)
        {
            components?.Dispose();
            audioManagerProWrapperUserControl?.Dispose();
            audioManagerEdgeControl?.Dispose();
            speakerConfigUserControl?.Dispose();
        }

        base.Dispose(disposing);
    }
}
