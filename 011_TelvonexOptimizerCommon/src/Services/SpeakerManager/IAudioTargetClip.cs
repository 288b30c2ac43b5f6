namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    /// <summary>
    /// A clip that can be played on an audio target; ClipId identifies it and Name is for display.
    /// </summary>
    public interface IAudioTargetClip
    {
        string Name { get; }
        /// <summary>
        /// Unique identifier for this audio target clip.
        /// </summary>
        string ClipId { get; }
    }
}
