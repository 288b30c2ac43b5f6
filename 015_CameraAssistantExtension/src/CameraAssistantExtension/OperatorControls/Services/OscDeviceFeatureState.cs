/*
 * One device's status for a feature; Status is settable so MultiDeviceFeatureState can update
 * entries in place.
 */
namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class OscDeviceFeatureState
    {
        public OscDeviceFeatureState(OscDevice device, OscFeatureStatus status)
        {
            Device = device;
            Status = status;
        }

        public OscDevice Device { get; }

        public OscFeatureStatus Status { get; set; }
    }
}
