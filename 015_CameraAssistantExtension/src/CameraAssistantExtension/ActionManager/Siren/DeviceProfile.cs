/*
 * Pairs a siren profile with the identifier of the device that reported it.
 */
using Telvonex.OptimizerCommon.Actions.Siren;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Siren
{
    internal class DeviceProfile
    {
        internal FQID Device { get; set; }
        internal Profile Profile { get; set; }
    }
}
