/*
 * A concrete audio target view model for the speaker popup that fixes one target, shares the
 * window's visual profile view model and tags tracking events with "Popup".
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.ApplicationTracking;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    [System.ComponentModel.Localizable(false)]
    internal class AudioTargetControlVM : AudioTargetBaseVM
    {
        private readonly IAudioTarget selectedAudioTarget;
        private readonly VisualProfileVM visualProfileVM;

        public AudioTargetControlVM()
        {
        }

        public AudioTargetControlVM(IAudioTarget audioTarget, FQID cameraFqid, VisualProfileVM visualProfileVM)
            : base(cameraFqid)
        {
            this.selectedAudioTarget = audioTarget;
            this.visualProfileVM = visualProfileVM;
            // Setup is started but not awaited; the task goes to Track, so the constructor returns
            // before the clip list is loaded.
            SetupNewActiveAudioTargetAsync(selectedAudioTarget).Track(Tracker.Instance, $"Setup New Active Audio Target");
        }

        public IAudioTarget SelectedAudioTarget
        {
            get { return selectedAudioTarget; }
        }

        protected override IAudioTarget ActiveAudioTarget
        {
            get { return selectedAudioTarget; }
        }

        protected override string TrackingContext
        {
            get { return "Popup"; }
        }

        protected override VisualProfileVM GetVisualProfileVM()
        {
            return visualProfileVM;
        }
    }
}
