/*
 * Pairs a platform device with its OSC capabilities. Equality compares the FQID stored in the
 * device's UserData, so two instances for the same device match even if their capabilities differ.
 * The hash also derives from UserData.
 */
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Api;
using VideoOS.Platform;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class OscDevice
    {
        public OscDevice(Telvonex.OptimizerCommon.Util.Device device, OscCapability capabilities)
        {
            Device = device;
            Capabilities = capabilities;
        }

        public Telvonex.OptimizerCommon.Util.Device Device { get; }

        public OscCapability Capabilities { get; }

        public override bool Equals(object obj)
        {
            return obj is OscDevice other && Equals(Device.UserData as FQID, other.Device?.UserData as FQID);
        }

        public override int GetHashCode()
        {
            return 297346571 + Device.UserData.GetHashCode();
        }
    }
}
