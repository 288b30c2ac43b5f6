using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    /// <summary>
    /// Client for one audio backend. Call Dispose when done with it. Check Capabilities for
    /// VisualProfiles before relying on GetVisualProfiles.
    /// </summary>
    public interface IAudioTargetClient : IDisposable
    {
        event OutgoingSpeakerController.OutgoingAudioMeterEventHandler OnAudioMeterChanged;
        event EventHandler<AudioActionErrorEventArgs> OnAudioActionError;
        AudioTargetCapabilities Capabilities { get; }
        /// <summary>
        /// Get audio target visual profiles.
        /// Used for admin configuration, and not for side panel/standalone mode.
        /// </summary>
        IList<AudioVisualProfile> GetVisualProfiles();
        /// <summary>
        /// Returns every target that this backend knows about.
        /// </summary>
        IList<IAudioTarget> GetAllAudioTargets();
        /// <summary>
        /// Returns only the targets linked to the camera with the given object id.
        /// </summary>
        IList<IAudioTarget> GetAudioTargetsForCamera(Guid cameraObjectId);
        /// <summary>
        /// Lists the clips that can be played on the target; the token cancels the listing.
        /// </summary>
        Task<IList<IAudioTargetClip>> ListMediaClipsAsync(IAudioTarget audioTarget, CancellationToken ct = default);
        /// <summary>
        /// Starts an audio clip asynchronously with the specified options.
        /// </summary>
        Task StartAudioClipAsync(IAudioTarget audioTarget, IAudioTargetClip clip, AudioTargetPagingOptions options = null);
        /// <summary>
        /// Initiates a talk session with an audio target asynchronously. 
        /// Cancel the operation by specifying <paramref name="cancellationToken"/> to stop talking and clean up the session.
        /// </summary>
        Task TalkAsync(IAudioTarget audioTarget, AudioTargetPagingOptions options = null, CancellationToken cancellationToken = default);
    }
}
