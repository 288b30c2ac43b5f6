/*
 * Keeps one process-wide audio target client, created lazily for the management mode stored in the
 * common audio configuration, replaced by Refresh and dropped by Close. Mode is worked out from
 * the concrete type of that client and falls back to the store for any other type. Refresh
 * rebuilds the client from the store and raises ModeChanged only when the mode it reports differs
 * from the one before.
 */
using CommonAudioStore = Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public static class  AudioTargetClientManager
    {
        private static IAudioTargetClient instance;

        public static event System.EventHandler ModeChanged;

        public static IAudioTargetClient Instance
        {
            get
            {
                // Close sets the field back to null, so the next read builds a new client from the
                // store's current mode; if CreateClient throws, the field stays null.
                if (null == instance)
                {
                    instance = CreateClient(GetCurrentModeFromStore());
                }

                return instance;
            }
        }

        public static CommonAudioStore.AudioManagementMode Mode
        {
            get
            {
                // Reading Instance here creates the client if none exists yet.
                switch (Instance)
                {
                    case ProAudioTargetClient _:
                        return CommonAudioStore.AudioManagementMode.Pro;
                    case EdgeAudioTargetClient _:
                        return CommonAudioStore.AudioManagementMode.Edge;
                    case LegacyAudioTargetClient _:
                        return CommonAudioStore.AudioManagementMode.Legacy;
                    default:
                        return GetCurrentModeFromStore();
                }
            }
        }

        public static void Close()
        {
            // this close will impact users of the ExternalSoundPickerViewModel
            // We didnt want to move it inside viewmodel to avoid signature impacts
            if (null != instance)
            {
                instance.Dispose();
                instance = null;
            }
        }

        public static void Refresh()
        {
            // Reading Mode goes through Instance, so a client exists after this line even if none
            // did before, and that client is disposed just below.
            CommonAudioStore.AudioManagementMode beforeModeChange = Mode;
            if (instance != null)
            {
                instance.Dispose();
            }

            instance = CreateClient(GetCurrentModeFromStore());

            if (Mode != beforeModeChange)
            {
                // The event is static, so the sender is null.
                ModeChanged?.Invoke(null, System.EventArgs.Empty);
            }
        }

        private static IAudioTargetClient CreateClient(
            CommonAudioStore.AudioManagementMode audioManagementMode)
        {
            switch (audioManagementMode)
            {
                case CommonAudioStore.AudioManagementMode.Legacy:
                    return new LegacyAudioTargetClient();

                case CommonAudioStore.AudioManagementMode.Edge:
                    return new EdgeAudioTargetClient();

                case CommonAudioStore.AudioManagementMode.Pro:
                    return new ProAudioTargetClient();

                default:
                    // Any mode not listed above throws, including values outside the enum.
                    throw new System.NotSupportedException(
                        string.Format("Audio management mode '{0}' is not supported.", audioManagementMode));
            }
        }

        /// <summary>
        /// A new configuration service is built on each call, so every read gets the mode the store
        /// holds at that moment.
        /// </summary>
        private static CommonAudioStore.AudioManagementMode GetCurrentModeFromStore() =>
            ((CommonAudioStore.ICommonAudioConfigurationService)new CommonAudioStore.CommonAudioConfigurationService()).AudioManagementMode;
    }
}
