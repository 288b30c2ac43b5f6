using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    /// <summary>
    /// An audio target: a named group of speakers with its linked cameras. IsAccessible tells
    /// whether it can be used now, and IsStandalone tells whether it is used without a selected
    /// camera.
    /// </summary>
    public interface IAudioTarget
    {
        string Id { get; }
        string Name { get; }
        List<FQID> Speakers { get; }
        List<FQID> Cameras { get; }
        bool IsAccessible { get; }

        bool IsStandalone { get; }

        /// <summary>
        /// Visual profiles are only available for AMC (legacy), Speaker manager
        /// (Edge), and AAMP so this flag dictates whether to show these kinds of audio targets
        /// in the Visual Profile side panel for the currently selected camera in the timeline.
        /// </summary>
        bool ShowInSidePanel { get; }
    }
}
