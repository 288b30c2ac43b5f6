/*
 * A window view model that builds one AudioTargetControlVM for each audio target linked to the
 * given camera and routes manager-wide events to them. It subscribes to the
 * AudioTargetClientManager singleton's error and audio meter events on construction and removes
 * them on Dispose. Errors go only to the child whose target id matches, and meter changes feed a
 * single shared AudioMeterLevel. Disposing the window also disposes each child, which saves each
 * child's last selected clip.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CameraAssistantExtension.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    internal class AudioTargetControlWindowVM : ObservableObject, IDisposable
    {
        public ObservableCollection<AudioTargetControlVM> AudioTargetControlVMs { get; } = new ObservableCollection<AudioTargetControlVM>();

        private int audioMeterLevel;
        private bool showAdvancedOptions;

        public AudioTargetControlWindowVM()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="AudioTargetControlWindowVM"/>.
        /// </summary>
        public AudioTargetControlWindowVM(IList<IAudioTarget> audioTargets, FQID cameraFqid)
        {
            // The singleton holds these handlers until Dispose removes them, so an undisposed
            // window keeps receiving events.
            AudioTargetClientManager.Instance.OnAudioActionError += AudioTargetClient_OnAudioActionError;
            AudioTargetClientManager.Instance.OnAudioMeterChanged += AudioTargetClient_OnAudioMeterChanged;

            // The profile view model exists only when the manager reports VisualProfiles;
            // otherwise the children get null and use default paging options.
            if (AudioTargetClientManager.Instance.Capabilities.HasFlag(AudioTargetCapabilities.VisualProfiles))
            {
                VisualProfileVM = new VisualProfileVM();
            }

            InitAudioTargets(audioTargets, cameraFqid);
            int groupCount = AudioTargetControlVMs.Count;

            Tracker.Instance.TrackEvent("Speaker Popup Opened", "SpeakerGroupCount", groupCount);
        }

        public VisualProfileVM VisualProfileVM { get; }
        public bool ShowAdvancedOptions
        {
            get => showAdvancedOptions;
            set => SetProperty(ref showAdvancedOptions, value);
        }

        public int AudioMeterLevel
        {
            get => audioMeterLevel;
            private set => SetProperty(ref audioMeterLevel, value);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlike the base class, this has no disposed flag, so a second call unsubscribes again
        /// and disposes children again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                AudioTargetClientManager.Instance.OnAudioActionError -= AudioTargetClient_OnAudioActionError;
                AudioTargetClientManager.Instance.OnAudioMeterChanged -= AudioTargetClient_OnAudioMeterChanged;

                foreach (var controlVM in AudioTargetControlVMs)
                {
                    controlVM.Dispose();
                }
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
            try
            {
                string message = e.Error;
                // Only NoConnection is replaced by a localized message naming the target; other
                // error strings are shown as given.
                if (e.Error == AudioErrors.NoConnection)
                {
                    message = string.Format(Resources.SpeakerErrorConnection, e.AudioTarget.Name);
                }

                // Every child whose target id matches gets the message, so duplicate targets each
                // show it.
                foreach (var vm in AudioTargetControlVMs)
                {
                    if (vm.SelectedAudioTarget?.Id == e.AudioTarget.Id)
                    {
                        vm.ErrorOccurred(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void InitAudioTargets(IList<IAudioTarget> audioTargets, FQID cameraFqid)
        {
            var cameraObjectId = cameraFqid.ObjectId;

            // A target is kept when any of its cameras has the same ObjectId as the given camera,
            // whatever the rest of the FQID holds.
            var relevantAudioTargets = audioTargets.Where(t => t.Cameras.Any((camera => camera.ObjectId == cameraObjectId)));

            foreach (var audioTarget in relevantAudioTargets)
            {
                var audioTargetControlVM = new AudioTargetControlVM(audioTarget, cameraFqid, VisualProfileVM);

                AudioTargetControlVMs.Add(audioTargetControlVM);
            }
        }
    }
}
