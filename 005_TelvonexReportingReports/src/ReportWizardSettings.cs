/*
 * Serializable root of the report wizard settings: a save folder path plus per-device settings
 * keyed by string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.Reporting.Reports
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Telvonex.OptimizerCommon.Util.Reports")]
    public class ReportWizardSettings
    {
        public ReportWizardSettings()
        {
            // Starts with an empty dictionary so lookups and inserts work before any device is
            // added.
            DeviceSettings = new Dictionary<string, ReportDeviceSettings>();
        }

        [DataMember]
        public Dictionary<string, ReportDeviceSettings> DeviceSettings { get; set; }

        [DataMember]
        public string ReportSaveDirectoryPath { get; set; }
    }
}
