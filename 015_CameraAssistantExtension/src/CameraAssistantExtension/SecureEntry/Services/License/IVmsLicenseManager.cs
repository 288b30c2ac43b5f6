/*
 * License access by plugin id and license type: read and save reserved license information, read
 * the activated license, and signal license changes.
 */
using System;
using VideoOS.Platform.License;

namespace CameraAssistantExtension.SecureEntry.Services.License
{
    internal interface IVmsLicenseManager
    {
        event EventHandler LicenseChanged;
        LicenseInformation GetReservedLicenseInformation(Guid pluginId, string licenseType);
        void SaveReservedLicenseInformation(LicenseInformation licenseInformation);
        LicenseResponse GetActivatedLicense(Guid pluginId, string licenseType);
    }
}
