/*
 * Door license state read from the license resource: its id, the etag to send with the next
 * update, the licensed count and the number of existing doors.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    public class DoorLicensesResponse
    {
        [JsonConstructor]
        public DoorLicensesResponse(int id, string etag, int licenseCount, int existingDoorCount)
        {
            Id = id;
            Etag = etag;
            LicenseCount = licenseCount;
            ExistingDoorCount = existingDoorCount;
        }

        [JsonProperty("id")]
        public int Id { get; }

        [JsonProperty("etag")]
        public string Etag { get; }

        [JsonProperty("licenseCount")]
        public int LicenseCount { get; }

        [JsonProperty("existingDoorCount")]
        public int ExistingDoorCount { get; }
    }
}
