/*
 * Event data carrying one number, the estimated door license count, fixed when the event is
 * created.
 */
using System;

namespace CameraAssistantExtension.SecureEntry.Management.UI.Util
{
    internal class LicenseEstimationUpdatedEventArgs : EventArgs
    {
        public LicenseEstimationUpdatedEventArgs(int estimatedDoorLicenseCount)
        {
            EstimatedDoorLicenseCount = estimatedDoorLicenseCount;
        }

        public int EstimatedDoorLicenseCount { get; }
    }
}
