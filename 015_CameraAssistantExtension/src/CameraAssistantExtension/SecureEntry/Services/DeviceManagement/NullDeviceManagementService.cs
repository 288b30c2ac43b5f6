/*
 * Implements the device service interface without any network calls. Listing, adding and updating
 * all return completed tasks with null results, and deleting completes without doing anything, so
 * callers must handle null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class NullDeviceManagementService : IDeviceManagementService
    {
        public Task<List<DeviceResourceComplete>> GetAllAsync(CancellationToken ct)
        {
            return Task.FromResult<List<DeviceResourceComplete>>(null);
        }

        public Task<DeviceResourceDefaultView> AddAsync(DeviceRequestData deviceRequestData, CancellationToken ct)
        {
            return Task.FromResult<DeviceResourceDefaultView>(null);
        }

        public Task<DeviceResourceDefaultView> UpdateAsync(DeviceRequestData deviceRequestData, string etag, CancellationToken ct)
        {
            return Task.FromResult<DeviceResourceDefaultView>(null);
        }

        public Task DeleteAsync(string deviceId, CancellationToken ct = default)
        {
            return Task.CompletedTask;
        }
    }
}
