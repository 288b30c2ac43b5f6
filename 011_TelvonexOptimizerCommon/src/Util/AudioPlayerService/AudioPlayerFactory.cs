/*
 * Chooses which audio player wrapper to build from the client version, returning a new instance on
 * every Create call.
 */
using Telvonex.OptimizerCommon.Administration;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    public static class AudioPlayerFactory
    {
        /// <summary>
        /// The version check runs once, during type initialization, so every later Create picks the
        /// same implementation.
        /// </summary>
        private static readonly bool IsNewAudioPlayerSupported = XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2023R3);

        /// <summary>
        /// IAudioPlayer creation factory method
        /// </summary>
        /// <returns> The audio player </returns>
        public static IAudioPlayer Create()
        {
            if (IsNewAudioPlayerSupported)
            {
                return new XProtectAudioPlayer();
            }

            return new XProtectAudioPlayerLegacy();
        }
    }
}
