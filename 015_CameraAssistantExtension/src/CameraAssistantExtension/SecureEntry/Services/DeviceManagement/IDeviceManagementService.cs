/*
 * Device resource contract. Add and update return a default view of the device, and update takes
 * an optional etag that is null when omitted. Delete goes by id, and listing returns complete
 * resources. Every call accepts an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal interface IDeviceManagementService
    {
        Task<DeviceResourceDefaultView> AddAsync(DeviceRequestData deviceRequestData, CancellationToken ct =default);
        Task DeleteAsync(string deviceId, CancellationToken ct = default);
        Task<DeviceResourceDefaultView> UpdateAsync(DeviceRequestData deviceRequestData, string etag=null, CancellationToken ct = default);
        Task<List<DeviceResourceComplete>> GetAllAsync(CancellationToken ct = default);
    }
}
