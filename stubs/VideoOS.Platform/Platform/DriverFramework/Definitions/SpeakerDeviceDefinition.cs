// Stand-in for the VMS SDK (VideoOS.*): a speaker device of a hardware. See the README.
namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class SpeakerDeviceDefinition : DeviceDefinitionBase
    {
    }
}
