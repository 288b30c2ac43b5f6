using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// One batch of devices found for a request.
    /// </summary>
    [DataContract]
    [Localizable(false)]
    public class DeviceDiscoveryResponse
    {
        public DeviceDiscoveryResponse(List<DeviceInfo> devices)
        {
            // The server clears its batch after sending, so the response keeps its own copy.
            Devices = new List<DeviceInfo>(devices);
        }

        [DataMember]
        public List<DeviceInfo> Devices { get; }
    }
}
