using System;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;

namespace CameraAssistantExtension.Speaker.Common.Base
{
    /// <summary>
    /// Represents user requested Speaker Management Mode
    /// </summary>
    public class AudioManagementModeRequestArgs : EventArgs
    {
        /// <summary>
        /// Create a AudioManagementModeRequestArgs specifying the mode
        /// desired by the user
        /// </summary>
        /// <param name="audioManagementMode">preferred audio management mode</param>
        public AudioManagementModeRequestArgs(AudioManagementMode audioManagementMode)
        {
            // Carries the mode the user asked for; nothing here checks it against the current
            // mode.
            AudioManagementMode = audioManagementMode;
        }

        /// <summary>
        /// Specifies the mode requested by the user
        /// </summary>
        public AudioManagementMode AudioManagementMode { get; }
    }
}
