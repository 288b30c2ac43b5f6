/*
 * Door license tracking: it takes a license manager in Init and is released with Close. It exposes
 * activated and allocated counts, only the allocated one settable, plus license requests. An event
 * fires when the activated count changes.
 */
using System;
using System.Collections.ObjectModel;
using VideoOS.Platform.License;

namespace CameraAssistantExtension.SecureEntry.Services.License
{
    internal interface IDoorLicenseHandler
    {
        event EventHandler ActivatedDoorCountChanged;

        int ActivatedDoorCount { get; }
        int AllocatedDoorCount { get; set; }

        Collection<LicenseInformation> LicenseRequest { get; }
        void Init(IVmsLicenseManager vmsLicenseManager);
        void Close();
    }
}
