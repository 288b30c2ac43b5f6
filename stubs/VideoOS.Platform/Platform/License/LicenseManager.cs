// Stand-in for the VMS SDK (VideoOS.*): the VMS's licences for plug-ins. The stand-in VMS has activated no
// licence: GetLicense always refuses (null). See the README.
using System;

namespace VideoOS.Platform.License
{
    public class LicenseManager
    {
        public ReservedLicenseManager ReservedLicenseManager { get; } = new ReservedLicenseManager();

        /// <summary>The activated licence of a plug-in; none is ever activated here.</summary>
        public LicenseResponse GetLicense(Guid pluginId, string licenseType)
        {
            return null;
        }
    }
}
