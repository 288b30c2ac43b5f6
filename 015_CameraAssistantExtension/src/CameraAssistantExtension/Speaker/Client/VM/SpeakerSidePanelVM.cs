/*
 * Holds the side panel's audio targets sorted by name, the currently selected target, the outgoing
 * audio meter level and an optional visual profile view model. Construction restores the last
 * selected target from the common audio configuration and subscribes to the client manager's meter
 * and error events, which Dispose removes again. Each new selection starts an asynchronous setup
 * in the base class and is written back as the last selected target. The search command opens the
 * picker dialog and maps its choice back onto this list.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CameraAssistantExtension.Speaker.Client.UI;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    [Localizable(false)]
    public class SpeakerSidePanelVM : AudioTargetBaseVM
    {
        private readonly ICommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();
        private IAudioTarget selectedAudioTarget;
        private int audioMeterLevel;
        private List<IAudioTarget> audioTargets = new List<IAudioTarget>();
        private bool showAdvancedOptions;

        /// <summary>
        /// This constructor skips Init and event subscriptions, so the list stays empty and
        /// VisualProfileVM stays null.
        /// </summary>
        public SpeakerSidePanelVM() { }
        public SpeakerSidePanelVM(List<IAudioTarget> audioTargets, FQID fqid = null) : base(fqid)
        {
            // Without the VisualProfiles capability VisualProfileVM stays null, and
            // GetVisualProfileVM returns null.
            if (AudioTargetClientManager.Instance.Capabilities.HasFlag(AudioTargetCapabilities.VisualProfiles))
            {
                VisualProfileVM = new VisualProfileVM();
            }
            // Init writes the backing fields directly, so restoring a selection raises no change
            // notification and does not store the id again.
            Init(audioTargets);

            IsAlarmManager = fqid != null;

            AudioTargetClientManager.Instance.OnAudioMeterChanged += AudioTargetClient_OnAudioMeterChanged;
            AudioTargetClientManager.Instance.OnAudioActionError += AudioTargetClient_OnAudioActionError;
        }
        public bool IsAlarmManager { get; }
        public List<IAudioTarget> AudioTargets
        {
            get => audioTargets;
            private set => SetProperty(ref audioTargets, value);
        }
        public IAudioTarget SelectedAudioTarget
        {
            get => selectedAudioTarget;
            set
            {
                // SetProperty returns false for an unchanged value, so reselecting the same target
                // neither re-runs setup nor saves.
                if (SetProperty(ref selectedAudioTarget, value))
                {
                    SetupSelectedAudioTarget(selectedAudioTarget);
                    SaveLastSelectedAudioTarget(selectedAudioTarget);
                }
            }
        }
        public int AudioMeterLevel
        {
            get => audioMeterLevel;
            private set => SetProperty(ref audioMeterLevel, value);
        }
        public VisualProfileVM VisualProfileVM { get; }

        public bool ShowAdvancedOptions
        {
            get => showAdvancedOptions;
            set => SetProperty(ref showAdvancedOptions, value);
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public ICommand SearchSpeakersCommand => new RelayCommand(() =>
        {
            ErrorMessage = null;
            try
            {
                Tracker.Instance.TrackEvent("SidePanel Search Speakers");
                var sidePanelWindow = new SidePanelAdvancedPickerWindow
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                };

                sidePanelWindow.VM.PopulateList(audioTargets);
                // ShowDialog blocks until the picker closes and returns true only when a target
                // was confirmed.
                if (sidePanelWindow.ShowDialog().GetValueOrDefault())
                {
                    var audioTarget = sidePanelWindow.VM.SelectedAudioTarget;
                    // The pick is matched by Id to this view model's own instance. First throws if
                    // no Id matches, and the catch below tracks that.
                    SelectedAudioTarget = AudioTargets.First(item => item.Id == audioTarget.Id);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

        });


        protected override IAudioTarget ActiveAudioTarget => selectedAudioTarget;
        /// <summary>
        /// Uses CameraFQID from the base class, the same presence test that sets IsAlarmManager.
        /// </summary>
        protected override string TrackingContext => CameraFQID != null ? "AlarmManager" : "SidePanel";

        protected override VisualProfileVM GetVisualProfileVM()
        {
            return VisualProfileVM;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (AudioTargetClientManager.Instance != null)
                {
                    AudioTargetClientManager.Instance.OnAudioActionError -= AudioTargetClient_OnAudioActionError;
                    AudioTargetClientManager.Instance.OnAudioMeterChanged -= AudioTargetClient_OnAudioMeterChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void Init(List<IAudioTarget> audioTargets)
        {
            // The caller's list must be non-null; the field receives a sorted copy.
            this.audioTargets = audioTargets.OrderBy(x => x.Name).ToList();

            var lastSelectedAudioTarget = this.audioTargets.FirstOrDefault(a => a.Id == commonAudioConfigService.LastSelectedAudioTargetId);
            // A stored id matching no target leaves this null and falls through to the default
            // choice below.
            if (lastSelectedAudioTarget != null)
            {
                lastSelectedAudioTarget = AudioTargets.FirstOrDefault(item => item.Id == lastSelectedAudioTarget.Id);
                if (lastSelectedAudioTarget != null)
                {
                    selectedAudioTarget = lastSelectedAudioTarget;
                    SetupSelectedAudioTarget(selectedAudioTarget);
                }
            }
            else if (audioTargets.Any())
            {
                // audioTargets here is the parameter, not the field, so the fallback is the first
                // target in the caller's order, not the first by name. An empty list leaves
                // nothing selected.
                selectedAudioTarget = audioTargets.First();
                SetupSelectedAudioTarget(selectedAudioTarget);
            }
        }

        private void SetupSelectedAudioTarget(IAudioTarget audioTarget)
        {
            ErrorMessage = null;

            // The setup task is not awaited; it is passed to Track with the tracker and a label,
            // and the caller continues at once.
            SetupNewActiveAudioTargetAsync(audioTarget)
                .Track(Tracker.Instance, "Setup New Active Audio Target");
        }

        private void SaveLastSelectedAudioTarget(IAudioTarget audioTarget)
        {
            try
            {
                // Clearing the selection stores a null id. Only the store exception is caught;
                // anything else propagates to the SelectedAudioTarget setter.
                commonAudioConfigService.LastSelectedAudioTargetId = audioTarget?.Id;
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Log.Error("Could not save last selected audio target. " + ex.Message);
            }
        }

        private void AudioTargetClient_OnAudioMeterChanged(object sender, VideoOS.Platform.Data.OutgoingSpeakerController.OutgoingAudioMeterEventArgs e)
        {
            try
            {
                AudioMeterLevel = e.OutgoingAudioMeter;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void AudioTargetClient_OnAudioActionError(object sender, AudioActionErrorEventArgs e)
        {
            // Errors for targets other than the current selection are ignored.
            if (selectedAudioTarget?.Id == e.AudioTarget.Id)
            {
                try
                {
                    ErrorMessage = e.Error;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            }
        }
    }
}
