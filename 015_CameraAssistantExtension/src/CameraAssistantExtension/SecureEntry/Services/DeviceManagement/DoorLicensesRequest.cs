/*
 * Request body for the door license update, serialized as a single licenseCount number.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class DoorLicensesRequest
    {
        [JsonConstructor]
        public DoorLicensesRequest(int licenseCount)
        {
            LicenseCount = licenseCount;
        }

        [JsonProperty("licenseCount")]
        public int LicenseCount { get; }
    }
}
