/*
 * Holds the diagnostics data kept between runs: when each device, keyed by its id, was last
 * collected, the stored ACAP install states, and an obsolete map kept only for compatibility.
 */
namespace CameraAssistantExtension.DeviceDiagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using CameraAssistantExtension.DeviceBrowser;

    [DataContract]
    public class DeviceDiagnosticsState
    {
        public DeviceDiagnosticsState()
        {
            DeviceTimestampMap = new Dictionary<string, DateTime>();
            AcapInstallStates = new AcapInstallStateCollection();
            DeviceInfoList = new Dictionary<string, DateTime>();
        }
        [DataMember]
        public Dictionary<string, DateTime> DeviceTimestampMap { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null collection is left out of the serialized data
        /// instead of being written as null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public AcapInstallStateCollection AcapInstallStates { get; set; }

        [Obsolete("Property is deprecated, and just kept for compatibility with older versions.")]
        [DataMember]
        public Dictionary<string, DateTime> DeviceInfoList { get; set; }
    }
}
