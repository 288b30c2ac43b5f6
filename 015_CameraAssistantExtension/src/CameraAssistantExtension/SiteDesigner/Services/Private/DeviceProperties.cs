/*
 * Holds the fixed key strings used to read device properties from Configuration API items, each
 * exposed as a static property. SdConfigApiHelper looks up the channel number under the Channel
 * key.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class DeviceProperties
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static string GisPoint => "GisPoint";
        public static string RecordingEnabled => "RecordingEnabled";
        /// <summary>
        /// SdConfigApiHelper parses the value stored under this key as a zero-based channel number
        /// and displays it plus one.
        /// </summary>
        public static string Channel => "Channel";
        public static string Name => "Name";
        public static string Description => "Description";
        public static string CoverageDirection => "CoverageDirection";
        public static string CoverageDepth => "CoverageDepth";
        public static string CoverageFieldOfView => "CoverageFieldOfView";
    }
}
