/*
 * Bit flags for optional audio target features; None means no extras.
 */
using System;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    [Flags]
    public enum AudioTargetCapabilities
    {
        None = 0,
        VisualProfiles = 1 << 0,
    }
}
