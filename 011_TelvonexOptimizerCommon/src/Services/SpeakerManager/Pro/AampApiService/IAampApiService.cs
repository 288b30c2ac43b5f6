/*
 * Asynchronous client contract for a remote audio server API; it exposes the credentials, public
 * key and base address it uses. Each call wraps its outcome in an AampApiResult. The generic form
 * is used when data comes back, and the non-generic form for calls that only succeed or fail.
 * Every async call takes an optional cancellation token. The AudioSessionDto returned by
 * CreateAudioSessionAsync is what CreateAudioStreamingClient takes, and sessions are read or
 * deleted by their id string.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    public interface IAampApiService
    {
        NetworkCredential NetworkCredential { get; }
        string PublicKey { get; }
        Uri Address { get; }

        Task<AampApiResult<List<TargetDto>>> GetAllTargetsAsync(
            CancellationToken ct = default);
        Task<AampApiResult<TargetDto>> GetTargetByIdAsync(
            string targetId,
            CancellationToken ct = default);
        Task<AampApiResult<List<AudioFileDto>>> GetAllAudioFilesAsync(
            CancellationToken ct = default);
        Task<AampApiResult<AudioFileDto>> GetAudioFileByIdAsync(
            string audioFileId,
            CancellationToken ct = default);
        Task<AampApiResult<ServerInfoDto>> GetServerInfoAsync(
            CancellationToken ct = default);
        Task<AampApiResult<List<AudioSessionDto>>> GetAllAudioSessionsAsync(
            CancellationToken ct = default);
        Task<AampApiResult<AudioSessionDto>> CreateAudioSessionAsync(
            CreateAudioSessionDto audioSession,
            CancellationToken ct = default);
        Task<AampApiResult<AudioSessionDto>> GetAudioSessionByIdAsync(
            string audioSessionId,
            CancellationToken ct = default);
        Task<AampApiResult> DeleteAudioSessionAsync(
            string audioSessionId,
            CancellationToken ct = default);
        /// <summary>
        /// Plays one audio file on every target id in the list in a single call. The visual profile
        /// mode and id are nullable, so a caller can pass no value for either.
        /// </summary>
        Task<AampApiResult> PlayAudioClipAsync(
            List<string> targetIds,
            string audioFileId,
            string priority,
            string customText,
            VisualProfileEnabledMode? visualProfileEnabled,
            long? visualProfileId,
            CancellationToken ct = default);
        /// <summary>
        /// Synchronous factory that returns a streaming client for an existing session. The client
        /// is IDisposable, so whoever creates it disposes it after streaming.
        /// </summary>
        IAudioStreamingClient CreateAudioStreamingClient(
            AudioSessionDto audioSessionDto,
            CancellationToken ct = default);
        Task<AampApiResult<List<VisualProfileDto>>> GetAllVisualProfilesAsync(
            CancellationToken ct = default);
    }
}
