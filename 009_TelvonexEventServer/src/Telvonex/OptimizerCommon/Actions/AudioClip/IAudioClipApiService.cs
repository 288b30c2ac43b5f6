using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Actions.AudioClip
{
    /// <summary>
    /// Finds and plays the media clips stored on a VMS speaker, through its driver commands.
    /// </summary>
    internal interface IAudioClipApiService
    {
        /// <summary>
        /// The speaker's clip with exactly this name, or null when it has none.
        /// </summary>
        Task<AudioClip> GetAudioClipByNameAsync(IDeviceDriver driver, string clipName);

        /// <summary>
        /// Plays the clip on the speaker; false when the speaker refuses it.
        /// </summary>
        Task<bool> ExecutePlayAudioClipAsync(IDeviceDriver driver, FQID speaker, AudioClip audioClip);
    }
}
