using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.DiscoverAndAddDevices;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Discovery;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites;
using CameraAssistantExtension.SystemOverview.SiteController.Private;
using CameraAssistantExtension.SystemOverview.SiteController.Services;
using Newtonsoft.Json;
using Error = CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Error.Error;
using Item = CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3.Item;
using Organization = CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization.Organization;

namespace CameraAssistantExtension.SystemOverview.SiteController
{
    #pragma warning disable S112
    #pragma warning disable S1075
    #pragma warning disable S3776
    #pragma warning disable SA1649
    /// <summary>
    /// This class holds all Site Controller queries.
    /// </summary>
    internal class SiteControllerQueries
    {
        /// <summary>
        /// Both services are created here and not injected, so every instance talks to the real
        /// endpoints.
        /// </summary>
        private readonly ISiteControllerService siteControllerService = new SiteControllerService();
        private readonly ICloudRequestService cloudRequestService = new CloudRequestService();
        /// <summary>
        /// Stays null until SetAccessToken is called; every query dereferences it, so calling any
        /// query before SetAccessToken throws NullReferenceException.
        /// </summary>
        private ISolmeBexLoginService solmeBexLoginService;
        /// <summary>
        /// Cached authorization tokens older than this many minutes are refreshed.
        /// </summary>
        private readonly int authzTokenTimeLifeSpan = 15; //Minutes
        /// <summary>
        /// The cloud's address is a setting (TELVONEX_CLOUD_URL, one address for its API, data collection and
        /// authorizer); by default each has the vendor's own host.
        /// </summary>
        [Localizable(false)]
        private static string CloudAddress => Environment.GetEnvironmentVariable("TELVONEX_CLOUD_URL");
        [Localizable(false)]
        private readonly string cloudUrl = (CloudAddress ?? "https://api.cloudhost.example") + "/query";
        /// <summary>
        /// Keyed by organization id; value is the token and the local time it was fetched.
        /// </summary>
        private ConcurrentDictionary<string, (string authToken, DateTime dateTime)> authzTokenDictionary = new ConcurrentDictionary<string, (string authToken, DateTime dateTime)>();
        
        /// <summary>
        /// Enables the IDD data collection
        /// </summary>
        /// <param name="orgId">orgId</param>
        /// <returns>The answer from the cloud, or an empty string.</returns>
        [Localizable(false)]
        public async Task<string> EnableIddDataCollectionAsync(string orgId)
        {
            // orgId is concatenated unescaped into the path.
            var uri = (CloudAddress ?? "https://idd.cloudhost.example") + "/sites/" + orgId + "/optin";
            var answer = await cloudRequestService.SendPutToCloudAsync(uri, await solmeBexLoginService.GetTokenAsync());
            // A null answer becomes empty so callers only test for empty.
            return answer ?? string.Empty;
        }

        /// <summary>
        ///  Update device
        /// </summary>
        /// <param name="recServerScData">The recording server site controller data.</param>
        /// <param name="serialNumber">serialNumber</param>
        /// <param name="name">new name</param>
        /// <param name="comment">new comment</param>
        /// <returns>task</returns>
        internal async Task<bool> UpdateDeviceAsync(RecServerScData recServerScData, string serialNumber, string name, string comment = null)
        {
            var parameter = GqlSiteControllerCommands.UpdateDevice(serialNumber, name, comment);
            var authzToken = await GetAuthTokenAsync(recServerScData.Organization.Id);
            var answer = await siteControllerService.SendPostRequestAsync(recServerScData, parameter, await solmeBexLoginService.GetTokenAsync(), authzToken);

            // Success means only that a non-empty body came back; GraphQL errors inside the body
            // still count as success.
            return !string.IsNullOrEmpty(answer);
        }

        /// <summary>
        /// Update site.
        /// </summary>
        /// <param name="recServerScData">The recording server site controller data.</param>
        /// <param name="name">new name</param>
        /// <param name="comment">new comment</param>
        /// <returns>task</returns>
        internal async Task<bool> UpdateSiteAsync(RecServerScData recServerScData, string name, string comment)
        {
            var parameter = GqlSiteControllerCommands.UpdateSite(name, comment);
            var authzToken = await GetAuthTokenAsync(recServerScData.Organization.Id);
            var answer = await siteControllerService.SendPostRequestAsync(recServerScData, parameter, await solmeBexLoginService.GetTokenAsync(), authzToken);

            // Same rule as UpdateDeviceAsync: any non-empty body counts as success.
            return !string.IsNullOrEmpty(answer);
        }

        /// <summary>
        /// Lists all organizations connected 
        /// </summary>
        /// <param name="ct">cancellation token</param>
        /// <returns>list of organizations</returns>
        internal async Task<List<Item>> ListOrganizationsAsync(CancellationToken ct = default(CancellationToken))
        {
            var parameter = GqlCloudCommands.ListOrganizations();

            // Listing organizations needs no organization token, so an empty authorization value
            // is passed.
            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), ct, string.Empty);
            // Unlike ListSitesAsync, an empty or null answer is not checked before deserializing
            // here.
            var organizations = JsonConvert.DeserializeObject<OrganizationRoot>(answer);
            // Any missing level in the response yields an empty list instead of null.
            if (organizations?.Data?.OrganizationsV3?.Items != null)
            {
                return organizations.Data.OrganizationsV3.Items;
            }

            return new List<Item>();
        }

        /// <summary>
        /// List the sites connected to a organization.
        /// </summary>
        /// <param name="orgId">Organization id.</param>
        /// <param name="ct">Cancellation tocken</param>
        /// <returns>List of sites.</returns>
        internal async Task<Data.Json.Sites.Organization> ListSitesAsync(string orgId, CancellationToken ct = default(CancellationToken))
        {
            // Only WebException is caught; JSON or other failures still propagate to the caller.
            try
            {
                var parameter = GqlCloudCommands.ListSites(orgId);
                var authzToken = await GetAuthTokenAsync(orgId);
                var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), ct, authzToken);
                if (!string.IsNullOrEmpty(answer))
                {
                    var sites = JsonConvert.DeserializeObject<Data.Json.Sites.Root>(answer);
                    if (sites?.Data?.Organization != null)
                    {
                        return sites.Data.Organization;
                    }
                }
            }
            catch (WebException webException)
            {
                Log.Error("Error while trying to list sites", webException);
            }

            // Failures and empty answers both return an organization with no sites, which
            // GetAllOrganizationsAndSitesAsync filters out.
            return new Data.Json.Sites.Organization();
        }

        /// <summary>
        /// Get a list of all oganizations owned and invited to by of the logged in account.
        /// </summary>
        /// <param name="ct">cancellation token</param>
        /// <returns>task</returns>
        internal async Task<List<Data.Json.Sites.Organization>> GetAllOrganizationsAndSitesAsync(CancellationToken ct = default(CancellationToken))
        {
            var organizationsList = await ListOrganizationsAsync(ct);
            Log.Info($"Organizations listed, {organizationsList.Count}");

            // Starts one site query per organization; they run concurrently and all share the
            // token cache.
            var taskList = organizationsList.Select((org) => ListSitesAsync(org.Id, ct));

            // WhenAll rethrows the first non-WebException failure, losing the other results.
            var taskListResults = await Task.WhenAll(taskList);
            // Drops organizations whose site list could not be read.
            return taskListResults.Where((org) => org?.Sites != null).ToList();
        }

        /// <summary>
        /// Sets up an organization in the cloud, creates a site connected to the organization and
        /// generates and signs certificates to connect the two.
        /// </summary>
        /// <param name="host">The recording server site controller <see cref="RecServerScData"/> structure</param>
        /// <param name="siteName">Site name</param>
        /// <param name="siteDescription">Site description</param>
        /// <returns>The new organization id (Guid).</returns>
        internal async Task<string> SetupOrganizationAndSiteAndProvisionSiteControllerAsync(RecServerScData host, string siteName, string siteDescription)
        {
            Organization organization;
            // An empty Id means a new organization is created by name; otherwise the existing one
            // is fetched with its certificates.
            if (string.IsNullOrEmpty(host.Organization.Id))
            {
                organization = await SetupOrganizationAndGetOrgIdAndOrgCertAsync(host.Organization.Name);
            }
            else
            {
                organization = await GetOrganizationAsync(host.Organization.Id);
            }

            // The site must exist before provisioning because its id is part of the CSR request
            // and the signing request.
            var siteId = await CreateSiteAsync(organization, siteName, siteDescription);
            await ProvisionAsync(organization, siteId, host);
            return organization.Id;
        }

        /// <summary>
        /// Sets up an organization.
        /// </summary>
        /// <param name="orgName">Organization name</param>
        /// <returns>The organization data object.</returns>
        internal async Task<Organization> SetupOrganizationAndGetOrgIdAndOrgCertAsync(string orgName)
        {
            var parameter = GqlCloudCommands.SetupOrganization(orgName);

            // A new organization has no id yet, so no organization token can be requested; an
            // empty one is sent.
            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), default(CancellationToken), string.Empty);

            var returnValue = JsonConvert.DeserializeObject<SetupRoot>(answer);

            // Throws NullReferenceException if the answer lacks data, for example when the cloud
            // returns errors.
            return returnValue.Data.SetupOrganization;
        }

        /// <summary>
        /// Gets the organization data model with Certs etc.
        /// </summary>
        /// <param name="orgId">Organization id (Guid)</param>
        /// <param name="ct">cancellation token</param>
        /// <returns>The organization data structure.</returns>
        internal async Task<Organization> GetOrganizationAsync(string orgId, CancellationToken ct = default(CancellationToken))
        {
            var authzToken = await GetAuthTokenAsync(orgId);

            var parameter = GqlCloudCommands.GetOrganization(orgId);

            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), ct, authzToken);
            var returnValue = JsonConvert.DeserializeObject<Data.Json.Organization.Root>(answer);

            // Throws if data is absent; callers rely on CaCertificate being filled in for
            // provisioning.
            return returnValue.Data.Organization;
        }

        /// <summary>
        /// This method will create a Site connected to the organization
        /// </summary>
        /// <param name="orgRoot">The Organization data structure</param>
        /// <param name="siteName">Site name.</param>
        /// <param name="siteDescription">Site description</param>
        /// <param name="ct">cancellation token</param>
        /// <returns>The id of the new site as a string.</returns>
        [Localizable(false)]
        internal async Task<string> CreateSiteAsync(Organization orgRoot, string siteName, string siteDescription, CancellationToken ct = default(CancellationToken))
        {
            var authzToken = await GetAuthTokenAsync(orgRoot.Id);

            var parameter = GqlCloudCommands.CreateSite(orgRoot.Id, siteName, siteDescription);

            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), ct, authzToken);

            var siteItem = JsonConvert.DeserializeObject<dynamic>(answer);
            // Indexing dynamic JSON throws if any of data, registerSite or id is missing.
            var siteId = siteItem["data"]["registerSite"]["id"];

            return siteId.ToString();
        }

        /// <summary>
        /// This method provisions the Site controller in the recording server to be under cloud control.
        /// </summary>
        /// <param name="orgRoot">The Organization data structure</param>
        /// <param name="siteId">The site id (guid)</param>
        /// <param name="host">host structure (RecServerScData)</param>
        /// <returns>Boolean of success.</returns>
        internal async Task<bool> ProvisionAsync(Organization orgRoot, string siteId, RecServerScData host)
        {
            // One token is fetched up front and reused for the signing call in step 2.
            var authzToken = await GetAuthTokenAsync(orgRoot.Id);

            // 1. requestCSR from site controller
            var certificates = await RequestCSRFromSiteControllerAsync(orgRoot.Id, siteId, host);

            // 2. Get Signed Certificates
            var provCerts = await GetSignedCertificateAsync(orgRoot.Id, siteId, authzToken, certificates);

            // 3. Provision site controller
            await ProvisionSiteControllerAsync(orgRoot, provCerts, host);

            // Always true; any failure surfaces as an exception from the steps above.
            return true;
        }

        /// <summary>
        /// Gets a list of the devices that has been added to the site in the cloud.
        /// </summary>
        /// <param name="recServerScData">The recording server site controller <see cref="RecServerScData"/> structure.</param>
        /// <returns>list of devices.</returns>
        internal async Task<List<DeviceCloud>> DevicesPartOfSiteCloudAsync(RecServerScData recServerScData)
        {
            // The query is built from the organization id, not from a site id.
            var parameter = GqlCloudCommands.DevicesPartOfSite(recServerScData.Organization.Id);

            var authzToken = await GetAuthTokenAsync(recServerScData.Organization.Id);

            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), CancellationToken.None, authzToken);

            var devices = JsonConvert.DeserializeObject<Data.Json.Organization.Root>(answer);
            // A null answer or any missing level gives an empty list.
            return devices?.Data?.Organization?.Devices?.Devices ?? new List<DeviceCloud>();
        }

        /// <summary>
        /// Gets a list of the devices that has been added to the site in the site controller.
        /// </summary>
        /// <param name="recServerScData">The recording server site controller data.</param>
        /// <returns>list of devices added to the site.</returns>
        internal async Task<List<Data.Json.Devices.Device>> DevicesPartOfSiteAsync(RecServerScData recServerScData)
        {
            var parameter = GqlSiteControllerCommands.DevicesPartOfSite();

            var authzToken = await GetAuthTokenAsync(recServerScData.Organization.Id);

            var answer = await siteControllerService.SendPostRequestAsync(recServerScData, parameter, await solmeBexLoginService.GetTokenAsync(), authzToken);
            var devices = JsonConvert.DeserializeObject<Data.Json.Devices.Root>(answer);

            // A null answer or any missing level gives an empty list.
            return devices?.Data?.Devices?.Devices ?? new List<Data.Json.Devices.Device>();
        }

        /// <summary>
        /// Discovers the device and adds it to the site identified by the anonymousID in the <see cref="RecServerScData">recServerScData</see>.
        /// AddDevices with encrypted user credentials. 
        /// </summary>
        /// <param name="recServerScData">The recording server site controller data.</param>
        /// <param name="notAddedDevices">List of new devices to be added.</param>
        /// <returns>result from the add device command.</returns>
        internal async Task<string> AddDevicesAsync(RecServerScData recServerScData, IList<Telvonex.OptimizerCommon.Util.Device> notAddedDevices)
        {
            // The devices are serialized into the command, including the credentials mentioned in
            // the summary.
            var parameter = GqlSiteControllerCommands.AddDevices(notAddedDevices);

            var authzToken = await GetAuthTokenAsync(recServerScData.Organization.Id);

            var answer = await siteControllerService.SendPostRequestAsync(recServerScData, parameter, await solmeBexLoginService.GetTokenAsync(), authzToken);
            if (!string.IsNullOrEmpty(answer))
            {
                var jsonAnswer = JsonConvert.DeserializeObject<Data.Json.DiscoverAndAddDevices.Root>(answer);
                // The first error message is raised as an exception, so an error response never
                // returns a group id.
                if (jsonAnswer?.Errors != null && jsonAnswer.Errors.Any())
                {
                    throw new SitecontrollerIAMException(jsonAnswer.Errors.FirstOrDefault()?.Message);
                }
                
                if (jsonAnswer?.Data?.DiscoverAndAddDevices != null)
                {
                    // Return the GroupId of the started job
                    return jsonAnswer.Data.DiscoverAndAddDevices.GroupId;
                }
            }

            // Returned when the answer is empty or has neither errors nor job data.
            return string.Empty;
        }

        /// <summary>
        /// Discover and Register site controller.
        /// </summary>
        /// <param name="recServerScData">The recording server site controller data.</param>
        /// <param name="ct">cancellation token</param>
        /// <returns>site controller data</returns>
        [Localizable(false)]
        internal async Task<SiteControllerData> GetSiteControllerAsync(RecServerScData recServerScData, CancellationToken ct = default(CancellationToken))
        {
            // Plain HTTP on the discovery port, unlike the provisioning and CSR calls, which use
            // HTTPS on the GraphQL port.
            var uri = string.Format("http://{0}:{1}/discovery", recServerScData.HostName, recServerScData.DiscoveryPort);

            var answer = await siteControllerService.SendGetRequestAsync(uri, ct);
            return JsonConvert.DeserializeObject<SiteControllerData>(answer);
        }

        /// <summary>
        /// Must be called before any query; it supplies the user token sent with every request.
        /// </summary>
        internal void SetAccessToken(ISolmeBexLoginService solmeBexLoginServiceIn)
        {
            solmeBexLoginService = solmeBexLoginServiceIn;
        }

        /// <summary>
        /// Provision of the site controller service with certificates.
        /// </summary>
        /// <param name="orgRoot">Organization data model root object.</param>
        /// <param name="provCerts">Provision certificated from cloud data model.</param>
        /// <param name="recServerScData">The recording server site controller <see cref="RecServerScData"/> structure.</param>
        /// <returns>task</returns>
        [Localizable(false)]
        private async Task ProvisionSiteControllerAsync(Organization orgRoot, ProvisionRoot provCerts, RecServerScData recServerScData)
        {
            // Throws if the signing answer lacks ProvisionSite or any of its three certificates.
            var request = GqlCloudCommands.ProvisionSiteController(orgRoot.Name, orgRoot.CaCertificate.Pem, provCerts.Data.ProvisionSite.ScServerCert.Pem, provCerts.Data.ProvisionSite.ScMqttCert.Pem, provCerts.Data.ProvisionSite.ScCaCert.Pem);

            var uri = string.Format("https://{0}:{1}/provision", recServerScData.HostName, recServerScData.GraphQLPort);

            await siteControllerService.ProvisionAsync(uri, request);
        }

        /// <summary>
        /// Takes a token already fetched by ProvisionAsync so the whole provisioning run uses one
        /// token.
        /// </summary>
        private async Task<ProvisionRoot> GetSignedCertificateAsync(string orgId, string siteId, string authzToken, SiteControllerCertificates certificates, CancellationToken ct = default(CancellationToken))
        {
            var parameter = GqlCloudCommands.GetSignedCertificate(orgId, siteId, certificates.ServerCSRPem, certificates.MqttCSRPem, certificates.CaCSRPem);

            var answer = await cloudRequestService.SendPostToCloudAsync(cloudUrl, parameter, await solmeBexLoginService.GetTokenAsync(), ct, authzToken);
            // May be null for an empty answer, which ProvisionSiteControllerAsync then
            // dereferences.
            return JsonConvert.DeserializeObject<ProvisionRoot>(answer);
        }

        [Localizable(false)]
        private async Task<SiteControllerCertificates> RequestCSRFromSiteControllerAsync(string orgId, string siteId, RecServerScData host)
        {
            // siteId and orgId go into the query string unescaped.
            var uri = string.Format("https://{0}:{1}/csr?siteId={2}&orgId={3}", host.HostName, host.GraphQLPort, siteId, orgId);
            var json = await siteControllerService.RequestCSRFromSiteControllerAsync(uri);
            // Dynamic access yields null for missing fields instead of throwing, so absent CSRs
            // become null properties.
            dynamic certs = JsonConvert.DeserializeObject(json);

            var certificates = new SiteControllerCertificates
            {
                ServerCSRPem = certs.serverCSRPem,
                MqttCSRPem = certs.mqttCSRPem,
                CaCSRPem = certs.caCSRPem,
            };

            return certificates;
        }

        /// <summary>
        /// Gets an auth token from cache or by calling the authorize method in site authorizing API.
        /// </summary>
        /// <param name="orgId">organization id</param>
        /// <returns> auth token</returns>
        private async Task<string> GetAuthTokenAsync(string orgId)
        {
            string authzToken;
            // Cached per organization id. A hit younger than authzTokenTimeLifeSpan minutes is
            // reused; an older one is re-requested and overwritten. Two concurrent callers for the
            // same org can both miss and both request a token; the later write wins, which is
            // harmless because either token is fresh.
            if (authzTokenDictionary.TryGetValue(orgId, out var item))
            {
                // Age uses local DateTime.Now, so a clock change can shorten or stretch the cached
                // life. Example: stored at 10:00, read at 10:14 gives 14 < 15 and reuses it; read
                // at 10:15 re-requests.
                if ((DateTime.Now - item.dateTime).TotalMinutes < authzTokenTimeLifeSpan)
                {
                    authzToken = item.authToken;
                }
                else
                {
                    authzToken = await RequestAuthTokenAsync(orgId);
                    // An empty token from a failed request is not cached, so the next call asks
                    // again.
                    if (!string.IsNullOrEmpty(authzToken))
                    {
                        authzTokenDictionary[orgId] = (authzToken, DateTime.Now);
                    }
                }
            }
            else
            {
                authzToken = await RequestAuthTokenAsync(orgId);
                // AddOrUpdate rather than TryAdd, because another caller may have inserted this
                // org while the request was awaited; both branches store the value just fetched.
                if (!string.IsNullOrEmpty(authzToken))
                {
                    authzTokenDictionary.AddOrUpdate(orgId, (authzToken, DateTime.Now), (string k, (string authToken, DateTime dateTime) v) => (authzToken, DateTime.Now));
                }
            }

            return authzToken;
        }

        [Localizable(false)]
        private async Task<string> RequestAuthTokenAsync(string orgId)
        {
            // Stays empty when the authorizer returns nothing, and callers pass that empty string
            // on as the authorization token.
            var returnValue = string.Empty;
            var uri = (CloudAddress ?? "https://authorizer.cloudhost.example") + "/organization/" + orgId;
            // Only the URI is logged, never the returned token.
            Log.Info(uri);

            var answer = await cloudRequestService.SendGetToCloudAsync(uri, await solmeBexLoginService.GetTokenAsync(), string.Empty);
            if (!string.IsNullOrEmpty(answer))
            {
                // Reads the "token" property through dynamic; a missing property throws at runtime
                // rather than returning empty.
                returnValue = JsonConvert.DeserializeObject<dynamic>(answer)["token"].Value;
            }

            return returnValue;
        }
    }
}
