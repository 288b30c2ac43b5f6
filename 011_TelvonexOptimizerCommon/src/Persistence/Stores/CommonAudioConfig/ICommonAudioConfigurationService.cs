namespace Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig
{
    /// <summary>
    /// This class serves as the api for configuration that both AMC (legacy/Edge) and
    /// Pro share.
    /// </summary>
    public interface ICommonAudioConfigurationService
    {
        /// <summary>
        /// Picks which audio backend is in use, Edge, Legacy or Pro.
        /// </summary>
        AudioManagementMode AudioManagementMode { get; set; }
        bool ShownAudioManagementModePrompt { get; set; }
        string LastSelectedAudioTargetId { get; set; }
        /// <summary>
        /// Remembers the last clip chosen for each audio target, keyed by target id.
        /// </summary>
        string GetLastAudioClipForAudioTarget(string audioTargetId);
        void SetLastAudioClipForAudioTarget(string audioTargetId, string audioClipId);
        void Reset();
    }
}
