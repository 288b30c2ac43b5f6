using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// What a client asks to discover; an empty filter asks for every device.
    /// </summary>
    [DataContract]
    [Localizable(false)]
    public class DeviceDiscoveryParameters
    {
        public DeviceDiscoveryParameters(string filterText)
        {
            FilterText = filterText;
        }

        [DataMember]
        public string FilterText { get; }
    }
}
