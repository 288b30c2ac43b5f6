/*
 * Serializable per-device timing settings for reports: a step size and an offset, both in
 * milliseconds.
 */
using System.Runtime.Serialization;

namespace Telvonex.Reporting.Reports
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Telvonex.OptimizerCommon.Util.Reports")]
    public class ReportDeviceSettings
    {
        public ReportDeviceSettings()
        {
            StepSizeMs = 100;
            OffsetMs = 0;
        }

        /// <summary>
        /// OffsetMs is not set here, so it keeps the double default of 0.
        /// </summary>
        public ReportDeviceSettings(double stepSizeMs)
        {
            StepSizeMs = stepSizeMs;
        }

        [DataMember]
        public double StepSizeMs { get; set; }

        [DataMember]
        public double OffsetMs { get; set; }
    }
}
