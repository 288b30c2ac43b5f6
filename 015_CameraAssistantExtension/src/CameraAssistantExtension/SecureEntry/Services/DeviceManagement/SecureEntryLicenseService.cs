/*
 * Reads and updates the single door license resource at a fixed path, deserializing each response
 * into DoorLicensesResponse. An update PUTs the new count as JSON and sends the etag, when given,
 * as If-Match.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    [Localizable(false)]
    internal class SecureEntryLicenseService : BaseSecureEntryApiService, ISecureEntryLicenseService
    {
        private const string DoorLicensesApiPath = "/mxp/doorlicenses/1";

        public SecureEntryLicenseService(IConnectionInfoProvider connectionInfoProvider) : base(connectionInfoProvider)
        {
        }

        public async Task<DoorLicensesResponse> GetDoorLicenseStateAsync(CancellationToken ct = default)
        {
            var response = await SendSecureRequestAsync(DoorLicensesApiPath, System.Net.Http.HttpMethod.Get, ct);
            return JsonConvert.DeserializeObject<DoorLicensesResponse>(response);
        }

        public async Task<DoorLicensesResponse> UpdateDoorLicenseCountAsync(int count, string etag = null, CancellationToken ct = default)
        {
            // Under HTTP If-Match rules, the server can refuse the update when the etag no longer
            // matches. The refusal surfaces as SecureEntryDeviceManagementException.
            var response = await SendSecureRequestAsync(DoorLicensesApiPath, System.Net.Http.HttpMethod.Put, new DoorLicensesRequest(count), etag, ct);
            return JsonConvert.DeserializeObject<DoorLicensesResponse>(response);
        }
    }
}
