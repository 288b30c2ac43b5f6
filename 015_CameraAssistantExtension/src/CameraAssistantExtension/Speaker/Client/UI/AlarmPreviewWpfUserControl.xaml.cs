/*
 * Builds an alarm or event preview that embeds a speaker side panel when audio targets are linked
 * to the event's camera. The constructor resolves the source camera from either an Alarm or a
 * BaseEvent and looks up that camera's audio targets. It records whether any were found and adds
 * the side panel only in that case. When the source camera has no targets, the lookup falls back
 * to the cameras the alarm references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using CameraAssistantExtension.Speaker.Client.VM;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;

namespace CameraAssistantExtension.Speaker.Client.UI
{
    using Telvonex.OptimizerCommon.Services.SpeakerManager;

    /// <summary>
    /// Interaction logic for AlarmPreviewWpfUserControl.xaml
    /// </summary>
    public partial class AlarmPreviewWpfUserControl
    {
        public AlarmPreviewWpfUserControl(object alarmOrBaseEvent)
        {
            InitializeComponent();

            // Alarm is tried before BaseEvent. Any other object leaves cameraFqid null, so the
            // lookup returns an empty list and no panel is added.
            FQID cameraFqid = (alarmOrBaseEvent as Alarm)?.EventHeader.Source.FQID ?? (alarmOrBaseEvent as BaseEvent)?.EventHeader.Source.FQID;

            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            var audioTargets = GetAssociatedAudioTargets(alarmOrBaseEvent, cameraFqid);
            // Exposed so the host can tell whether this preview offers speaker control at all.
            HasAssociatedAudioTarget = audioTargets.Any();
            if (HasAssociatedAudioTarget) {
                // The list is converted because the side panel's constructor requires a List
                // rather than an IList.
                var speakerSidePanel = new SpeakerSidePanelPluginWpfUserControl(audioTargets.ToList(), cameraFqid);
                SpeakerControlContainer.Children.Add(speakerSidePanel);
            }
        }

        public bool HasAssociatedAudioTarget { get; }

        private IList<IAudioTarget> GetAssociatedAudioTargets(object alarmOrBaseEvent, FQID cameraFqid)
        {
            IList<IAudioTarget> audioTargets = new List<IAudioTarget>();
            // A null event or camera skips the lookup and returns the initial empty list.
            if (alarmOrBaseEvent != null && cameraFqid != null) {
                try {
                    audioTargets = AudioTargetClientManager.Instance.GetAudioTargetsForCamera(cameraFqid.ObjectId);
                    if (!audioTargets.Any()) {
                        var alarm = alarmOrBaseEvent as Alarm;
                        if (alarm?.ReferenceList != null) {
                            // Only references of camera kind are tried, in the order the alarm
                            // lists them.
                            var allChildCameras = alarm.ReferenceList.Select(r => r.FQID).Where(c => c.Kind == Kind.Camera);
                            foreach (var camFqid in allChildCameras) {
                                audioTargets = AudioTargetClientManager.Instance.GetAudioTargetsForCamera(camFqid.ObjectId);
                                // The first referenced camera that has targets wins, and later
                                // cameras are not queried.
                                if (audioTargets.Any()) { break; }
                            }
                        }
                    }
                }
                catch (Exception e) {
                    // Store and version failures go to Log while anything else goes to Tracker.
                    // Neither is rethrown, so the preview still opens.
                    if (e is IncompatibleVersionException || e is MilestoneItemStoreServiceException) {
                        Log.Error("Failed to get associated audio targets from database.", e);
                    }
                    else {
                        Tracker.Instance.TrackError("Exception in GetAssociatedAudioTargets", e);
                    }
                }
            }
            return audioTargets;
        }
    }
}
