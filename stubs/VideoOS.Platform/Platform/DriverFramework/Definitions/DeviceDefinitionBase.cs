// Stand-in for the VMS SDK (VideoOS.*): a device of a hardware as its driver lists it (the driver's device id, name, streams). See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public abstract class DeviceDefinitionBase
    {
        public string DisplayName { get; set; }
        public string DeviceId { get; set; }
        public List<StreamDefinition> Streams { get; set; }
    }
}
