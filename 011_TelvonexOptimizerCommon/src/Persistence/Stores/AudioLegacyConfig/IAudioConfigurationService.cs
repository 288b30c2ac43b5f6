namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig
{
    /// <summary>
    /// This class handles conversion from the 1.0 audio configuration to the 2.0 audio configuration
    /// </summary>
    public interface IAudioConfigurationService
    {
        /// <summary>
        /// Returns false while the stored configuration has not yet been moved to the newer format.
        /// </summary>
        bool IsConfigurationVersionCorrect();
    }
}
