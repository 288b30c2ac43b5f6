/*
 * A view model base for one audio target that runs push-to-talk and media clip playback through
 * the AudioTargetClientManager singleton, and keeps a per-target record of the last chosen clip.
 * Subclasses supply the active target, a tracking context and an optional visual profile view
 * model. SetupNewActiveAudioTargetAsync loads the target's clip list and restores the stored
 * selection. The three commands then talk to the manager, reading paging options from the visual
 * profile view model. Dispose saves the current clip choice and cancels any clip listing or talk
 * still running.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Elements;
using CameraAssistantExtension.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    [Localizable(false)]
    public abstract class AudioTargetBaseVM : ObservableObject, IDisposable
    {
        /// <summary>
        /// A new source is made on each StartPushToTalk; cancelling it through StopPushToTalk or
        /// Dispose signals the TalkAsync call that got its token.
        /// </summary>
        private CancellationTokenSource talkCancellationTokenSource;
        /// <summary>
        /// Replaced on each clip load, so starting a new load cancels the listing still pending
        /// from the previous one.
        /// </summary>
        private CancellationTokenSource listClipsOnSpeakersCancellationTokenSource;
        private List<IAudioTargetClip> mediaclips;
        private IAudioTargetClip selectedMediaClip;
        private bool isMediaClipEnabled;
        private bool isPushToTalkActive;
        private string errorMessage;
        private bool disposedValue;
        /// <summary>
        /// Stores the last chosen clip name per audio target id; SetUpMediaClipsAsync reads it and
        /// SaveLastSelectedAudioClip writes it.
        /// </summary>
        private readonly ICommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();

        /// <summary>
        /// No commands are created here, so the three command properties stay null; only the camera
        /// constructor wires them.
        /// </summary>
        protected AudioTargetBaseVM()
        {
        }

        protected AudioTargetBaseVM(FQID cameraFqid)
        {
            CameraFQID = cameraFqid;
            InitializeCommands();
        }

        public List<IAudioTargetClip> AudioTargetClips
        {
            get => mediaclips;
            private set => SetProperty(ref mediaclips, value);
        }

        public IAudioTargetClip SelectedAudioTargetClip
        {
            get => selectedMediaClip;
            set
            {
                SetProperty(ref selectedMediaClip, value);
            }
        }

        public bool IsMediaClipEnabled
        {
            get => isMediaClipEnabled;
            private set => SetProperty(ref isMediaClipEnabled, value);
        }

        public bool IsPushToTalkActive
        {
            get => isPushToTalkActive;
            private set => SetProperty(ref isPushToTalkActive, value);
        }

        public string ErrorMessage
        {
            get => errorMessage;
            protected set => SetProperty(ref errorMessage, value);
        }

        public ICommand StartPushToTalkCommand { get; private set; }

        public ICommand StopPushToTalkCommand { get; private set; }

        public ICommand PlayMediaClipCommand { get; private set; }

        /// <summary>
        /// Every command and tracking path acts on this target, and only StartPushToTalk checks it
        /// for null.
        /// </summary>
        protected abstract IAudioTarget ActiveAudioTarget { get; }

        protected FQID CameraFQID { get; }

        /// <summary>
        /// Prefix for tracker event names; for example, "Popup" yields "Popup Push To Talk" and
        /// "Popup Play Media Clip".
        /// </summary>
        protected abstract string TrackingContext { get; }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Lets the owning window route a target-specific error here; StartPushToTalk and the play
        /// command reset it to null.
        /// </summary>
        public void ErrorOccurred(string message)
        {
            ErrorMessage = message;
        }

        /// <summary>
        /// The disposedValue flag makes later calls do nothing. The selection is saved first, then
        /// both token sources are cancelled, disposed and cleared, so pending listing and talk
        /// calls receive cancellation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    SaveLastSelectedAudioClip(selectedMediaClip);

                    if (listClipsOnSpeakersCancellationTokenSource != null)
                    {
                        listClipsOnSpeakersCancellationTokenSource.Cancel();
                        listClipsOnSpeakersCancellationTokenSource.Dispose();
                        listClipsOnSpeakersCancellationTokenSource = null;
                    }

                    if (talkCancellationTokenSource != null)
                    {
                        talkCancellationTokenSource.Cancel();
                        talkCancellationTokenSource.Dispose();
                        talkCancellationTokenSource = null;
                    }
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The base returns null, which CreatePagingOptions treats as default options and
        /// TrackSpeakers reports as no user changes.
        /// </summary>
        protected virtual VisualProfileVM GetVisualProfileVM()
        {
            return null;
        }

        /// <summary>
        /// Clips stay disabled while loading; with a null target they stay disabled and nothing
        /// loads, and if loading throws, the enabling line is never reached.
        /// </summary>
        protected async Task SetupNewActiveAudioTargetAsync(IAudioTarget audioTarget)
        {
            IsMediaClipEnabled = false;

            if (audioTarget != null)
            {
                await SetUpMediaClipsAsync();
                IsMediaClipEnabled = true;
            }
        }

        /// <summary>
        /// Sends the target name plus numeric metrics; for example, a standalone target with 3
        /// speakers and edited paging options gives SpeakerCount 3, IsStandalone 1,
        /// IsPagingOptionsChangedByUser 1. Any exception is reported as a tracking error, so
        /// callers continue.
        /// </summary>
        protected void TrackSpeakers(string eventText)
        {
            try
            {
                var metricValues = new Dictionary<string, double>();

                bool isStandalone = ActiveAudioTarget.IsStandalone;
                var visualProfileVM = GetVisualProfileVM();

                metricValues.Add("SpeakerCount", ActiveAudioTarget.Speakers.Count);
                metricValues.Add("IsStandalone", isStandalone ? 1 : 0);
                metricValues.Add("IsPagingOptionsChangedByUser", visualProfileVM?.HasUserChanges == true ? 1 : 0);

                Tracker.Instance.TrackEvent(eventText,
                    new Dictionary<string, string> { { "Name", ActiveAudioTarget.Name } }, metricValues);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Track Speaker Metrics", ex);
            }
        }

        /// <summary>
        /// Without a visual profile view model the options keep their defaults; with one,
        /// VisualProfileId is null when no profile is selected.
        /// </summary>
        private AudioTargetPagingOptions CreatePagingOptions()
        {
            AudioTargetPagingOptions pagingOptions = new AudioTargetPagingOptions();

            var visualProfileVM = GetVisualProfileVM();
            if (visualProfileVM != null)
            {
                pagingOptions.AllowVisualProfile = visualProfileVM.IsEnabled;
                pagingOptions.VisualProfileId = visualProfileVM.SelectedProfile?.Profile?.Id;
                pagingOptions.CustomText = visualProfileVM.CustomText;
            }

            return pagingOptions;
        }

        /// <summary>
        /// Null selections are not saved. Store failures are logged instead of rethrown, so
        /// disposal goes on to cancel the token sources.
        /// </summary>
        private void SaveLastSelectedAudioClip(IAudioTargetClip selectedMediaClip)
        {
            if (selectedMediaClip != null)
            {
                try
                {
                    commonAudioConfigService.SetLastAudioClipForAudioTarget(ActiveAudioTarget.Id, selectedMediaClip.Name);
                }
                catch (MilestoneItemStoreServiceException msie)
                {
                    Log.Error("Could not save last audio clip for audio target. " + msie.Message);
                }
                catch (Exception ex)
                {
                    //Suppress exception if it occures during closing of a disabled camera.
                    //EnvironmentManager.Instance.ApplicationLoggedOn is a way to determine this.
                    if (EnvironmentManager.Instance.ApplicationLoggedOn)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Each command body catches all exceptions and hands them to the tracker, so a failure
        /// does not escape the UI command.
        /// </summary>
        private void InitializeCommands()
        {
            StartPushToTalkCommand = new RelayCommand(() =>
            {
                try
                {
                    StartPushToTalk();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Start Push To Talk In " + TrackingContext);
                }
            });

            StopPushToTalkCommand = new RelayCommand(() =>
            {
                try
                {
                    StopPushToTalk();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Stop Push To Talk In " + TrackingContext);
                }
            });

            PlayMediaClipCommand = new RelayCommand(() =>
            {
                try
                {
                    ErrorMessage = null;
                    TrackSpeakers(TrackingContext + " Play Media Clip");
                    // The returned task is passed to Track, not awaited, so the bookmark below is
                    // created without waiting for playback.
                    AudioTargetClientManager.Instance.StartAudioClipAsync(ActiveAudioTarget, selectedMediaClip, CreatePagingOptions()).Track(Tracker.Instance, TrackingContext + " Play Media Clip");
                    SpeakerHelper.CreateBookmark(ActiveAudioTarget, selectedMediaClip.Name, CameraFQID);
                }
                catch (MilestoneItemStoreServiceException ex)
                {
                    Log.Error("Could not play audio clip in " + TrackingContext, ex);

                    // The user-facing error names both the clip and the target it was meant to
                    // play on.
                    var message = string.Format(Resources.PlayAudioClipErrorMessage, SelectedAudioTargetClip.Name, ActiveAudioTarget.Name);
                    var notification = new SmartClientNotification(ex);
                    notification.Show(message, SmartClientMessageDataType.Error);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });
        }

        /// <summary>
        /// Does nothing when there is no target or no speaker list. Each start creates a new token
        /// source, replacing the reference to the previous one.
        /// </summary>
        private void StartPushToTalk()
        {
            ErrorMessage = null;

            if (ActiveAudioTarget?.Speakers != null)
            {
                TrackSpeakers(TrackingContext + " Push To Talk");

                IsPushToTalkActive = true;

                talkCancellationTokenSource = new CancellationTokenSource();

                AudioTargetClientManager.Instance.TalkAsync(ActiveAudioTarget, CreatePagingOptions(), talkCancellationTokenSource.Token).Track(Tracker.Instance, TrackingContext + " Push To Talk");
            }
        }

        private void StopPushToTalk()
        {
            // note that button release might occur at "any" time (and not at the same time as frame being received)
            IsPushToTalkActive = false;
            // Only signals cancellation; the talk task must observe the token. The flag is cleared
            // first, so the UI updates even if no talk was started.
            talkCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Restores the selection by name. For example, with stored name "Chime" and clips "Alarm"
        /// and "Chime", "Chime" is selected. If the stored name is missing from the list, the
        /// current selection is left unchanged.
        /// </summary>
        private async Task SetUpMediaClipsAsync()
        {
            listClipsOnSpeakersCancellationTokenSource?.Cancel();
            listClipsOnSpeakersCancellationTokenSource = new CancellationTokenSource();

            List<FQID> speakers = new List<FQID>();

            string lastSelectedClip = commonAudioConfigService.GetLastAudioClipForAudioTarget(ActiveAudioTarget.Id);

            speakers.AddRange(ActiveAudioTarget.Speakers);
            IList<IAudioTargetClip> audioTargetClips = await AudioTargetClientManager.Instance.ListMediaClipsAsync(ActiveAudioTarget, listClipsOnSpeakersCancellationTokenSource.Token);

            AudioTargetClips = audioTargetClips.ToList();
            if (lastSelectedClip != null)
            {
                var lastAudioTargetClip = AudioTargetClips.Cast<IAudioTargetClip>().FirstOrDefault(clip => lastSelectedClip != null && clip.Name == lastSelectedClip);

                if (lastAudioTargetClip != null)
                {
                    SelectedAudioTargetClip = lastAudioTargetClip;
                }
            }
            else
            {
                // The first clip is chosen only when no name was stored; an empty list gives null.
                SelectedAudioTargetClip = AudioTargetClips.FirstOrDefault();
            }
        }
    }
}
