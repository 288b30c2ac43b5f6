using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// The message of the device discovery exchange: a request carries Parameters, a response
    /// carries Response.
    /// </summary>
    [DataContract]
    [Localizable(false)]
    public class DeviceDiscoveryData
    {
        public DeviceDiscoveryData(DeviceDiscoveryParameters parameters, DeviceDiscoveryResponse response)
        {
            Parameters = parameters;
            Response = response;
        }

        [DataMember]
        public DeviceDiscoveryParameters Parameters { get; }

        [DataMember]
        public DeviceDiscoveryResponse Response { get; }
    }
}
