using Telvonex.OptimizerCommon.Util;

using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data
{
    // This class contains information on how a RecServer and a Site Controller is connected or not.
    // This means it contains data that describes if a Site Controller and a RecServer is in the same Site
    // Has the Site Controller access to all devices from the RecServer
    // Does the RecServer have access to the Site Controller
    internal class RecServerScData
    {
        public string Name { get; set; } = string.Empty;
        public string HostName { get; set; } = string.Empty;
        /// <summary>
        /// These are default ports for discovery and GraphQL. They are used until other values are
        /// assigned.
        /// </summary>
        public int DiscoveryPort { get; set; } = 37080;
        public int GraphQLPort { get; set; } = 37443;
        /// <summary>
        /// All status flags start false, so a new instance means nothing is known yet.
        /// </summary>
        public bool HasChanges { get; set; } = false;
        public bool SiteControllerFound { get; set; } = false;
        public bool HasProvisionedSiteController { get; set; } = false;
        public IList<Device> MilestoneDevices { get; set; } = new List<Device>();
        public Data.Json.Sites.Organization Organization { get; set; } = new Organization();
        public List<string> RecServerPaths { get; set; } = new List<string>();
        /// <summary>
        /// Defaults to 0 until a count is assigned.
        /// </summary>
        public int DevicesNotAddedToSc { get; set; }
        #region Exception or weird handling
        /// <summary>
        /// These flags describe failed or partial contact with this recording server, separately
        /// from the connection flags above.
        /// </summary>
        public bool AccessDenied { get; set; } = false;
        public bool HasReadDevices { get; set; } = false;
        public bool Unreachable { get; set; } = false;
        #endregion // Exception or weird handling
    }
}
