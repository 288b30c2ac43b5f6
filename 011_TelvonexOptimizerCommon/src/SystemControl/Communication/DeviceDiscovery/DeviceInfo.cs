/*
 * An immutable data-contract record for one discovered device, as returned in discovery responses,
 * plus event arguments that carry a list of these records. Every value is set once in the
 * constructor and exposed through a get-only property marked as a data member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// Addresses are kept as strings rather than address objects. The discovery server passes null
    /// for a missing IPv4 address, IPv6 address or interface address.
    /// </summary>
    [DataContract]
    [Localizable(false)]
    public class DeviceInfo
    {
        public DeviceInfo(
            string id,
            string niceName,
            string ipV4Address,
            string ipV6Address,
            int httpPort,
            int httpsPort,
            string serialNumber,
            string macAddress,
            string ipV4NetworkInterfaceAddress,
            string ipV6NetworkInterfaceAddress,
            bool isVapixDevice,
            bool hasApiDiscoverySupport)
        {
            Id = id;
            NiceName = niceName;
            IpV4Address = ipV4Address;
            IpV6Address = ipV6Address;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            SerialNumber = serialNumber;
            MacAddress = macAddress;
            IpV4NetworkInterfaceAddress = ipV4NetworkInterfaceAddress;
            IpV6NetworkInterfaceAddress = ipV6NetworkInterfaceAddress;
            IsVapixDevice = isVapixDevice;
            HasApiDiscoverySupport = hasApiDiscoverySupport;
        }

        [DataMember]
        public string Id { get; }

        [DataMember]
        public string NiceName { get; }

        [DataMember]
        public string IpV4Address { get; }

        [DataMember]
        public string IpV6Address { get; }

        [DataMember]
        public int HttpPort { get; }

        [DataMember]
        public int HttpsPort { get; }

        [DataMember]
        public string SerialNumber { get; }

        [DataMember]
        public string MacAddress { get; }

        [DataMember]
        public string IpV4NetworkInterfaceAddress { get; }

        [DataMember]
        public string IpV6NetworkInterfaceAddress { get; }

        /// <summary>
        /// True when the device reports either of the two device API flags, whereas
        /// HasApiDiscoverySupport needs the basic flag alone.
        /// </summary>
        [DataMember]
        public bool IsVapixDevice { get; }

        [DataMember]
        public bool HasApiDiscoverySupport { get; }
    }

    /// <summary>
    /// Stores the given list itself, not a copy, so later changes to that list show through
    /// Devices.
    /// </summary>
    public class NewDeviceInfoEventArgs : EventArgs
    {
        public NewDeviceInfoEventArgs(List<DeviceInfo> devices)
        {
            Devices = devices;
        }

        public List<DeviceInfo> Devices { get; }
    }
}
