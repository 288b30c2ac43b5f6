// Stand-in for the VMS SDK (VideoOS.*): keeps the licence allocations a plug-in reserves (for the run); it grants nothing. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.License
{
    public class ReservedLicenseManager
    {
        private readonly Dictionary<string, LicenseInformation> reserved = new Dictionary<string, LicenseInformation>();

        public LicenseInformation GetLicenseInformation(Guid pluginId, string licenseType)
        {
            lock (reserved)
            {
                return reserved.TryGetValue(pluginId + "/" + licenseType, out var information) ? information : null;
            }
        }

        public void SaveLicenseInformation(LicenseInformation licenseInformation)
        {
            lock (reserved)
            {
                reserved[licenseInformation.PluginId + "/" + licenseInformation.LicenseType] = licenseInformation;
            }
        }
    }
}
