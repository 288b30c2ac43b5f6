/*
 * Plays a named audio clip on one audio target through an audio target client and reports whether
 * it worked. While running it listens to the client's error event for this target. Errors raised
 * during playback turn the result into false even when the start call returns normally.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Actions;
    using Telvonex.OptimizerCommon.Persistence;
    using Telvonex.OptimizerCommon.Services.SpeakerManager;

    using Log = Telvonex.LoggerRegistryConfig.Log;

    internal class PlayClipOnAudioTargetAction : BaseAction
    {
        private readonly IAudioTargetClient client;
        private readonly IAudioTarget audioTarget;
        private readonly string clipName;
        /// <summary>
        /// The Empty default is always replaced in the constructor.
        /// </summary>
        private readonly AudioTargetPagingOptions pagingOptions = AudioTargetPagingOptions.Empty;
        private bool isAudioActionError;

        public PlayClipOnAudioTargetAction(IAudioTargetClient client, IAudioTarget audioTarget, PlayAudioClipParameter playAudioClipParameter)
        {
            this.client = client;
            this.audioTarget = audioTarget;
            this.clipName = playAudioClipParameter.ClipName;
            this.pagingOptions = new AudioTargetPagingOptions()
            {
                AllowVisualProfile = playAudioClipParameter.VisualProfileId != null || !string.IsNullOrEmpty(playAudioClipParameter.CustomText),
                VisualProfileId = playAudioClipParameter.VisualProfileId,
                CustomText = playAudioClipParameter.CustomText,
            };
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Reset on each run so an error from an earlier run does not fail this one.
            this.isAudioActionError = false;
            // Subscribed before any client call so errors raised during the start are caught; the
            // finally block unsubscribes on every exit path.
            this.client.OnAudioActionError += this.Client_OnAudioActionError;
            try
            {
                // The first clip whose name matches exactly is used; no match is logged and
                // returns false.
                IAudioTargetClip clip = (await this.client.ListMediaClipsAsync(this.audioTarget)).FirstOrDefault(c => c.Name == this.clipName);

                if (clip == null)
                {
                    Log.Error("Audio clip '" + this.clipName + "' not found for audio target '" + this.audioTarget.Name + "'");
                    return false;
                }

                await this.client.StartAudioClipAsync(this.audioTarget, clip, this.pagingOptions);
                // The result reflects only errors raised for this target before the start call
                // completed.
                return !this.isAudioActionError;
            }
            catch (Exception e) when (e is MilestoneItemStoreServiceException || e is IncompatibleVersionException)
            {
                // Only item store and version errors are logged and turned into false; other
                // exceptions propagate.
                Log.Error("Failed to play audio clip on audio target '" + this.audioTarget.Name + "': " + e.Message);
                return false;
            }
            finally
            {
                this.client.OnAudioActionError -= this.Client_OnAudioActionError;
            }
        }

        private void Client_OnAudioActionError(object sender, AudioActionErrorEventArgs e)
        {
            // The client may raise errors for other targets, so only events for this target are
            // counted.
            if (e.AudioTarget == this.audioTarget)
            {
                Log.Error("Audio action error on audio target '" + this.audioTarget.Name + "': " + e.Error);
                this.isAudioActionError = true;
            }
        }
    }
}
