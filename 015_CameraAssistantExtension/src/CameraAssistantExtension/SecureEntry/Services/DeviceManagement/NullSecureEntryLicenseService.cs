/*
 * Implements the license service interface without any network calls; both the state query and the
 * update complete at once with a null response.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class NullSecureEntryLicenseService : ISecureEntryLicenseService
    {
        public Task<DoorLicensesResponse> GetDoorLicenseStateAsync(CancellationToken ct)
        {
            return Task.FromResult<DoorLicensesResponse>(null);
        }

        public Task<DoorLicensesResponse> UpdateDoorLicenseCountAsync(int count, string etag, CancellationToken ct)
        {
            return Task.FromResult<DoorLicensesResponse>(null);
        }
    }
}
