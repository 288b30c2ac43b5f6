using System.ComponentModel;

namespace CameraAssistantExtension.Speaker.AudioEdge
{
    /// <summary>
    /// These limits are strings while AudioSiteItem.Version is a Version, so parse them before any
    /// comparison.
    /// </summary>
    internal class Definitions
    {
        /// <summary>
        /// The minimum AudioSite API version as a string
        /// </summary>
        [Localizable(false)]
        public static string MinAudioSiteApiVersion => "2.0";

        /// <summary>
        /// The maximum AudioSite API version for paging setup as a string, as the API version 4.0 removes paging setup functionality
        /// </summary>
        [Localizable(false)]
        public static string MaxApiVersionForPagingSetup => "3.8";
    }
}
