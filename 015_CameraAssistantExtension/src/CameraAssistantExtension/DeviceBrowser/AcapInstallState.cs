/*
 * Serializable snapshot of the application versions installed on one device, keyed by serial
 * number, together with the architecture, firmware and hardware id the store needs for that
 * device. The copy constructor builds a state with a list of its own, so copies can be handed out
 * without sharing the stored list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.DeviceBrowser
{
    /// <summary>
    /// The applications installed on one device (by serial number) as seen at Timestamp, with the
    /// device's architecture, firmware and hardware id when they were read.
    /// </summary>
    [DataContract]
    public class AcapInstallState
    {
        /// <summary>
        /// Stamps the state with the current local time and leaves architecture, firmware and
        /// hardware id null, to be filled in later.
        /// </summary>
        public AcapInstallState(List<AcapVersion> acapVersionList, string deviceSerialNumber)
            : this(acapVersionList, deviceSerialNumber, DateTime.Now, null, null, null)
        {
        }

        public AcapInstallState(List<AcapVersion> acapVersionList, string deviceSerialNumber, DateTime timestamp, string architecture, string firmware, string hardwareId)
        {
            // A null list becomes an empty one, so a state built through these constructors always
            // has a list to enumerate.
            AcapVersionList = acapVersionList ?? new List<AcapVersion>();
            DeviceSerialNumber = deviceSerialNumber;
            Timestamp = timestamp;
            Architecture = architecture;
            Firmware = firmware;
            HardwareId = hardwareId;
        }

        /// <summary>
        /// Copies into a new list, so adding to or removing from the copy's list leaves the
        /// original untouched; the AcapVersion items themselves are the same objects.
        /// </summary>
        public AcapInstallState(AcapInstallState other)
            : this(new List<AcapVersion>(other.AcapVersionList), other.DeviceSerialNumber, other.Timestamp, other.Architecture, other.Firmware, other.HardwareId)
        {
        }

        [DataMember]
        public List<AcapVersion> AcapVersionList { get; set; }

        [DataMember]
        public string DeviceSerialNumber { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        [DataMember]
        public string Architecture { get; set; }

        [DataMember]
        public string Firmware { get; set; }

        [DataMember]
        public string HardwareId { get; set; }
    }
}
