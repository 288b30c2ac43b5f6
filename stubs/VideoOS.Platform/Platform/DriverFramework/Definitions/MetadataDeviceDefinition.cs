// Stand-in for the VMS SDK (VideoOS.*): a metadata device of a hardware. See the README.
namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class MetadataDeviceDefinition : DeviceDefinitionBase
    {
    }
}
