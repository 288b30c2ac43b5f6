/*
 * Reads, creates, updates and deletes devices through the secure-entry API. Listing walks
 * paginated GET requests, asking for both status and default views, until the server returns no
 * continuation token. Each page's resources are grouped by id and merged, so one object per device
 * holds fields from both views. Add, update and delete each send a single request, and update
 * sends the given etag for a conditional PUT.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    [Localizable(false)]
    internal class DeviceManagementService : BaseSecureEntryApiService, IDeviceManagementService
    {
        /// <summary>
        /// Page size requested from the server. For example, 250 devices take three requests
        /// returning 100, 100 and 50.
        /// </summary>
        private const int PaginationLimit = 100;
        private const string DeviceApiPath = "/mxp/devices";

        public DeviceManagementService(IConnectionInfoProvider connectionInfoProvider) : base(connectionInfoProvider)
        {
        }

        public async Task<List<DeviceResourceComplete>> GetAllAsync(CancellationToken ct = default)
        {
            var hasNextPage = true;
            // The first request omits the token because it is empty.
            string nextPaginationToken = string.Empty;
            var devices = new List<DeviceResourceComplete>();

            while (hasNextPage)
            {
                var devicePage = await GetDevicesPageAsync(nextPaginationToken, ct);
                devices.AddRange(devicePage.DeviceViews);

                nextPaginationToken = devicePage.NextPaginationToken;
                // An empty or null token ends the loop after this page has been added.
                if (string.IsNullOrEmpty(devicePage.NextPaginationToken))
                {
                    hasNextPage = false;
                }
            }

            return devices;
        }

        public async Task<DeviceResourceDefaultView> AddAsync(DeviceRequestData deviceRequestData, CancellationToken ct = default)
        {
            var response = await SendSecureRequestAsync(DeviceApiPath, HttpMethod.Post, deviceRequestData, null, ct);
            return JsonConvert.DeserializeObject<DeviceResourceDefaultView>(response);
        }

        public async Task<DeviceResourceDefaultView> UpdateAsync(DeviceRequestData deviceRequestData, string etag = null, CancellationToken ct = default)
        {
            // The device id from the request data forms the resource path, and the etag goes out
            // as If-Match.
            var response = await SendSecureRequestAsync($"/mxp/devices/{deviceRequestData.Id}", HttpMethod.Put, deviceRequestData, etag, ct);
            return JsonConvert.DeserializeObject<DeviceResourceDefaultView>(response);
        }

        public async Task DeleteAsync(string deviceId, CancellationToken ct = default)
        {
            await SendSecureRequestAsync($"/mxp/devices/{deviceId}", HttpMethod.Delete, ct);
        }

        private async Task<DevicesPageView> GetDevicesPageAsync(string paginationToken, CancellationToken ct)
        {
            var requestPath = $"{DeviceApiPath}/?views=status,default&paginationLimit={PaginationLimit}";
            if (!string.IsNullOrEmpty(paginationToken))
            {
                requestPath += $"&paginationToken={paginationToken}";
            }

            var response = await SendSecureRequestAsync(requestPath, HttpMethod.Get, ct);
            var responseContentJObject = JObject.Parse(response);
            return GetDevicesPageView(responseContentJObject);
        }

        private DevicesPageView GetDevicesPageView(JObject jObject)
        {
            List<DeviceResourceComplete> deviceViews = GetMergedDeviceViews(jObject);

            // A JSON null token converts to an empty string, which ends paging in GetAllAsync.
            string nextPaginationToken = jObject["nextPaginationToken"].ToString();

            return new DevicesPageView(deviceViews, nextPaginationToken);
        }

        private List<DeviceResourceComplete> GetMergedDeviceViews(JObject jObject)
        {
            var jResources = jObject["resources"].Children<JObject>();

            List<DeviceResourceComplete> resources = jResources
                .GroupBy(res => res["id"]?.ToString())
                .Select(group =>
                {
                    var groupJObject = new JObject();
                    foreach (JObject res in group)
                    {
                        // Force using default view etag
                        if (res.ContainsKey("online"))
                        {
                            // The merge ignores null values, so the cleared eTag never overwrites
                            // anything and the default view's eTag survives in either order. For
                            // example, status {id a, online, eTag s1} and default {id a, eTag d1}
                            // merge to eTag d1.
                            res["eTag"] = null;
                        }

                        // Arrays present in several resources are combined without duplicates, and
                        // later scalar values replace earlier ones.
                        groupJObject.Merge(res, new JsonMergeSettings
                        {
                            MergeArrayHandling = MergeArrayHandling.Union,
                            MergeNullValueHandling = MergeNullValueHandling.Ignore
                        });
                    }
                    return groupJObject.ToObject<DeviceResourceComplete>();
                })
                .ToList();
            return resources;
        }
    }
}
