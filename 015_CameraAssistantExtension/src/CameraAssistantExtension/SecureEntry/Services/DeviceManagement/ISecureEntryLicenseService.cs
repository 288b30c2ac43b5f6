/*
 * Reads the door license state and sets the door license count, with an optional etag and
 * cancellation token; both calls return the license response.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal interface ISecureEntryLicenseService
    {
        Task<DoorLicensesResponse> GetDoorLicenseStateAsync(CancellationToken ct = default);
        Task<DoorLicensesResponse> UpdateDoorLicenseCountAsync(int count,string etag= null,CancellationToken ct = default);
    }
}
