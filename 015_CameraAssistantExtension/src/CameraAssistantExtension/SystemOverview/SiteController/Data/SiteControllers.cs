using Telvonex.OptimizerCommon.Util;

using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data
{
    // This class is responsible for holding Site Controller data that's company/site related
    // This means Org & Site name, siteip, and more.
    internal class SiteControllers
    {
        public string Name { get; set; } = string.Empty;
        public string HostName { get; set; } = string.Empty;
        public bool IsProvisioned { get; set; } = false;
        /// <summary>
        /// Only code in this assembly can set this, while anything can read it.
        /// </summary>
        public string SiteIp { get; internal set; } = string.Empty;
        /// <summary>
        /// The collections and Organization start non-null, so readers do not need null checks
        /// before first use.
        /// </summary>
        public IList<Device> MilestoneDevices { get; set; } = new List<Device>();
        public Data.Json.Sites.Organization Organization { get; set; } = new Organization();
    }
}
