/*
 * Holds fixed strings for the site designer: a results cache file name appended directly to the
 * application data path, the site designer web address, and a storage name format.
 */
using System.ComponentModel;
using Telvonex.OptimizerCommon;

namespace CameraAssistantExtension.SiteDesigner
{
    internal class SiteDesignerDefinitions
    {
        [Localizable(false)]
        public static string LastReportCacheLocation => Definitions.ApplicationDataPath + "SiteDesignerLastResults.csv";

        [Localizable(false)]
        public static string SiteDesignerUrl => "https://sitedesigner.telvonex.com/";

        /// <summary>
        /// {0} takes the number of days recordings are kept.
        /// </summary>
        [Localizable(false)]
        public const string StorageNameFormatString = "Keep recordings for {0} days";
    }
}
