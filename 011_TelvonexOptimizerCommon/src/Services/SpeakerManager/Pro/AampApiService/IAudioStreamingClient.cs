/*
 * Streams audio: StartStreamingAsync opens the stream and SendAudioFrameAsync sends each raw byte
 * frame. Dispose the client when done.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    public interface IAudioStreamingClient : IDisposable
    {
        Task StartStreamingAsync(CancellationToken ct = default);
        Task SendAudioFrameAsync(byte[] data, CancellationToken ct = default);
    }
}
