/*
 * Reads and rewrites a speaker site's audio configuration through the device's HTTP API, and turns
 * it into site, zone and paging-source objects for the VMS. GetFullSiteAsync drives the read path.
 * It finds one site per leader among the server's speakers, fetches devices, sources, source
 * selections, destination configs and zones from each leader, and links their reference stubs into
 * full objects. It then derives standalone speaker zones and paging/physical zones from them.
 * SetupPagingSourceForZoneAsync drives the write path. It picks an intermediary speaker in a zone
 * and sends one JSON-patch batch that makes that speaker a paging source for the zone. Every
 * request goes through a device driver created per call, and the API version string read from the
 * site is part of each URL.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.DeviceBrowser.Util;
using CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI.ConfigurationFaultException;
using Device = Telvonex.OptimizerCommon.Util.Device;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi
{
    /// <summary>
    /// Implements IAudioSiteApiService without instance state. Each call creates its own device
    /// driver, so the methods share only the static path and tag strings.
    /// </summary>
    [Localizable(false)]
    internal class AudioSiteApiService : IAudioSiteApiService
    {
        /// <summary>
        /// Relative request paths. ApiPath is followed directly by the version string and then an
        /// endpoint, as built in CreateApiUrl.
        /// </summary>
        private static readonly string ApiDiscoveryPath = "telvonex-cgi/apidiscovery.cgi";
        private static readonly string ApiPath = "vapix/audio-site/v";
        private static readonly string SitesEndpoint = "/sites";
        private static readonly string ZonesEndpoint = "/zones";
        private static readonly string DevicesEndpoint = "/devices";
        private static readonly string DestinationConfigsEndpoint = "/destinationConfigs";
        private static readonly string SourceSelectionsEndpoint = "/sourceSelections";
        private static readonly string SinksEndpoint = "/sinks";
        private static readonly string SourcesEndpoint = "/sources";

        /// <summary>
        /// Tag and class values that the device uses on zones and sources. Zone roles are
        /// classified by these strings throughout the file.
        /// </summary>
        private static readonly string PagingSource = "pagingSource";
        private static readonly string Paging = "paging";
        private static readonly string Physical = "physical";
        private static readonly string VAPIXAudio = "VAPIXAudio";
        private static readonly string VAPIXMediaClip = "VAPIXMediaClip";

        /// <summary>
        /// The HTTP method names that SendRequestAsync switches on.
        /// </summary>
        private const string GET = "GET";
        private const string POST = "POST";
        private const string PATCH = "PATCH";
        private const string DELETE = "DELETE";

        /// <summary>
        /// Sends one request and returns the body as a string. The result is an empty string when
        /// the request fails with one of the three caught exceptions, or when the method is not
        /// GET, POST or PATCH. Callers treat an empty string as "no data".
        /// </summary>
        public async Task<string> SendRequestAsync(Device device, string path, string method, string payload = "")
        {
            string response = string.Empty;
            try
            {
                // The driver is created inside the try, so a creation failure of a caught type is
                // also logged and turned into an empty response.
                var deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);
                switch (method)
                {
                    case GET:
                        // GET ignores the payload.
                        response = await deviceDriver.SendGetCommandAsync(path, string.Empty);
                        break;
                    case POST:
                    case PATCH:
                        // POST and PATCH both send the payload as application/json, with the
                        // method name passed through as given.
                        response = await deviceDriver.SendCustomCommandAsync(path, string.Empty, payload, method, "application/json");
                        break;
                    // Any other method, DELETE included, sends nothing and leaves response empty.
                    default:
                        break;
                }

            }
            catch (FaultException<UnauthorizedAccessFault> ex)
            {
                Log.Error("Error when running API request on device.", ex);
            }
            catch (NotFoundException ex)
            {
                Log.Error("Error when running API request on device.", ex);
            }
            catch (DeviceDriverException ex)
            {
                Log.Error("Error when running API request on device.", ex);
            }
            // Only the three exception types above are swallowed. Any other exception from the
            // driver reaches the caller.
            return response;
        }

        /// <summary>
        /// Builds the versioned URL for an endpoint, plus an optional id, and sends the request
        /// with the given method and JSON body.
        /// </summary>
        public async Task<string> AudioSiteApiRequestAsync(Device device, string apiVersion, string endpoint, string method, string json = null, string id = null)
        {
            var path = CreateApiUrl(apiVersion, endpoint, id);
            return await SendRequestAsync(device, path, method, json);

        }
        /// <summary>
        /// Asks the device's API discovery service for the audio site configuration API. It returns
        /// the version of the first entry in the API list, or an empty string when the request
        /// fails or the list is missing or empty.
        /// </summary>
        public async Task<string> GetSiteApiVersionAsync(Device device)
        {
			string version = string.Empty;
			string path = ApiDiscoveryPath;
            // JSON-RPC style body for the getApiList method, filtered to the API id
            // audio-site-conf.
            string getApiListPayload = "{\"apiVersion\": \"1.0\",\"context\": \"GetAudioSiteApi\",\"method\": \"getApiList\",\"params\":{\"id\":\"audio-site-conf\"}}";

            string responseContent = await SendRequestAsync(device, path, POST, getApiListPayload);
            if (!string.IsNullOrEmpty(responseContent))
            {
                ApiDiscoveryResponse apiDiscoveryResponse = JsonConvert.DeserializeObject<ApiDiscoveryResponse>(responseContent);
                // Each null-conditional step falls back to the empty version. A response with no
                // data or an empty ApiList therefore still yields an empty string, not an
                // exception.
                version = apiDiscoveryResponse?.Data?.ApiList?.FirstOrDefault()?.Version ?? version;
            }

            return version;
        }

        /// <summary>
        /// Sends a whole set of JSON-patch operations to the version root in one PATCH. It returns
        /// true only when the driver call completes without throwing.
        /// </summary>
        public async Task<bool> RequestBatchAsync(Device device, string apiVersion, string payload, string id = null)
        {
            // The driver is created before the try, so exceptions from creating it reach the
            // caller instead of producing false.
            var driver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);
            // With no endpoint and no id, the path is ApiPath followed by the version alone. The
            // patch operations carry their own endpoint paths.
            var path = CreateApiUrl(apiVersion);

            try
            {
                // The content type here is the device's JSON-patch media type, not plain
                // application/json as in SendRequestAsync.
                await driver.SendCustomCommandAsync(path, string.Empty, payload, PATCH, "application/vnd.telvonex.audio-site.json-patch+json");
                return true;
            }
            catch (Exception ex) when (ex is NotFoundException || ex is DeviceDriverException || ex is FaultException<UnauthorizedAccessFault>)
            {
                Log.Error("Error when running API request on device.", ex);
                return false;
            }
        }
        /// <summary>
        /// Shared pattern for all Request* methods. A GET with no id returns the whole collection
        /// deserialized as a list. Any other call, such as a GET for one id or a POST or PATCH,
        /// deserializes the response as a single object and returns it as a one-element list. An
        /// empty response gives an empty list in both cases.
        /// </summary>
        public async Task<List<AudioZone>> RequestZonesAsync(Device leader, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var audioZones = new List<AudioZone>();

            var response = await AudioSiteApiRequestAsync(leader, apiVersion, ZonesEndpoint, method, json, id);

            // The id default is an empty string, and CreateApiUrl only appends "/id" when the id
            // is non-empty. Both checks agree on which form of URL was requested.
            if (string.IsNullOrEmpty(id) && method == GET)
                audioZones = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioZone>>(response) : audioZones;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    audioZones.Add(JsonConvert.DeserializeObject<AudioZone>(response));
                }
            }

            return audioZones;
        }
        /// <summary>
        /// Same list-or-single-object handling as RequestZonesAsync, for the devices endpoint.
        /// </summary>
        public async Task<List<AudioDevice>> RequestAudioDevicesAsync(Device leaderDevice, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var audioDevices = new List<AudioDevice>();

            var response = await AudioSiteApiRequestAsync(leaderDevice, apiVersion, DevicesEndpoint, method, json, id);

            if (string.IsNullOrEmpty(id) && method == GET)
                audioDevices = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioDevice>>(response) : audioDevices;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    audioDevices.Add(JsonConvert.DeserializeObject<AudioDevice>(response));
                }
            }

            return audioDevices;
        }

        /// <summary>
        /// Same handling, for destination configs. Each one holds a list of source selections,
        /// which callers later resolve into full objects.
        /// </summary>
        public async Task<List<AudioDestinationConfig>> RequestDestinationConfigsAsync(Device leaderDevice, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var destinationConfigs = new List<AudioDestinationConfig>();

            var response = await AudioSiteApiRequestAsync(leaderDevice, apiVersion, DestinationConfigsEndpoint, method, json, id);

            if (string.IsNullOrEmpty(id) && method == GET)
                destinationConfigs = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioDestinationConfig>>(response) : destinationConfigs;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    destinationConfigs.Add(JsonConvert.DeserializeObject<AudioDestinationConfig>(response));
                }
            }
            return destinationConfigs;
        }

        /// <summary>
        /// Same handling, for source selections. Each one links a source with a priority.
        /// </summary>
        public async Task<List<AudioSourceSelection>> RequestSourceSelectionsAsync(Device leaderDevice, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var sourceSelections = new List<AudioSourceSelection>();
            var response = await AudioSiteApiRequestAsync(leaderDevice, apiVersion, SourceSelectionsEndpoint, method, json, id);

            if (string.IsNullOrEmpty(id) && method == GET)
                sourceSelections = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioSourceSelection>>(response) : sourceSelections;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    sourceSelections.Add(JsonConvert.DeserializeObject<AudioSourceSelection>(response));
                }
            }

            return sourceSelections;
        }

        /// <summary>
        /// Same handling, for sources. Each source names the device it belongs to.
        /// </summary>
        public async Task<List<AudioSource>> RequestSourcesAsync(Device leaderDevice, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var sources = new List<AudioSource>();
            var response = await AudioSiteApiRequestAsync(leaderDevice, apiVersion, SourcesEndpoint, method, json, id);

            if (string.IsNullOrEmpty(id) && method == GET)
                sources = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioSource>>(response) : sources;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    sources.Add(JsonConvert.DeserializeObject<AudioSource>(response));
                }
            }

            return sources;
        }

        /// <summary>
        /// Same handling, for sinks. Each sink names its device and its destination config.
        /// </summary>
        public async Task<List<AudioSink>> RequestSinksAsync(Device leaderDevice, string apiVersion, string method = GET, string json = null, string id = "")
        {
            var sinks = new List<AudioSink>();
            var response = await AudioSiteApiRequestAsync(leaderDevice, apiVersion, SinksEndpoint, method, json, id);

            if (string.IsNullOrEmpty(id) && method == GET)
                sinks = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioSink>>(response) : sinks;
            else
            {
                if (!string.IsNullOrEmpty(response))
                {
                    sinks.Add(JsonConvert.DeserializeObject<AudioSink>(response));
                }
            }

            return sinks;
        }

        /// <summary>
        /// Reads the site that this device reports, or null. The device must report a parseable API
        /// version at or above Definitions.MinAudioSiteApiVersion. Otherwise no sites request is
        /// made and null is returned.
        /// </summary>
        public async Task<AudioSite> RequestAudioSiteAsync(Device device)
        {
            var audioSites = new List<AudioSite>();
            var version = string.Empty;

            // An empty or malformed version string fails TryParse, which covers the empty result
            // that GetSiteApiVersionAsync returns on failure.
            if (Version.TryParse(await GetSiteApiVersionAsync(device), out var tempVersion))
            {
                if (tempVersion >= Version.Parse(Definitions.MinAudioSiteApiVersion))
                {
                    // The parsed Version is turned back into a string to build the URL. For
                    // example, a reported "1.2" parses and prints as "1.2".
                    version = tempVersion.ToString();

                    var response = await AudioSiteApiRequestAsync(device, version, SitesEndpoint, GET);

                    audioSites = !string.IsNullOrEmpty(response) ? JsonConvert.DeserializeObject<List<AudioSite>>(response) : audioSites;
                }
            }

            // Only the first site in the response is used.
            var site = audioSites.FirstOrDefault();
            if (site != null)
            {
                // The version used for the request is stored on the site, so later calls against
                // the same leader can reuse it.
                site.ApiVersion = version;
            }
            return site;
        }

        /// <summary>
        /// Builds the full model for every site found among the server speakers. Sites are
        /// processed concurrently. Each site with a leader gets its devices, zones and paging
        /// relations filled in, and a usage event is tracked. Sites without a leader are added with
        /// only the data from their constructor.
        /// </summary>
        public async Task<List<AudioSiteItem>> GetFullSiteAsync(IList<Device> serverSpeakers)
        {
            var audioSites = new List<AudioSiteItem>();

            // Returns at most one site per site id, each with its leader among serverSpeakers when
            // one was found.
            var fetchedSites = await GetSitesInMilestoneSystemAsync(serverSpeakers);
            var tasks = fetchedSites.Select(async fetchedSite =>
            {
                var audioSite = new AudioSiteItem(fetchedSite);
#pragma warning disable CA1305 // Specify IFormatProvider
                if (fetchedSite.Leader != null)
                {
                    // The leader is matched by serial number. First expects the leader serial to
                    // belong to one of the server speakers, which GetSitesInMilestoneSystemAsync
                    // already filtered for.
                    var leader = serverSpeakers.First(d => d.SerialNumber.Equals(fetchedSite.LeaderSerialNumber));
                    var devices = await RequestAudioDevicesAsync(leader, audioSite.Version.ToString(), GET);
                    // siteDevices keeps only the fetched devices that are also speakers on the
                    // server. The unfiltered devices list is still used for relations and zone
                    // membership.
                    var siteDevices = devices.Where(fd => serverSpeakers.Any(sd => sd.SerialNumber == fd.Status.SerialNumber)).ToList();

                    var destinationConfigs = await RequestDestinationConfigsAsync(leader, audioSite.Version.ToString(), GET);
                    var sourceSelections = await RequestSourceSelectionsAsync(leader, audioSite.Version.ToString(), GET);

                    var sources = await RequestSourcesAsync(leader, audioSite.Version.ToString(), GET);
                    var zones = await RequestZonesAsync(leader, audioSite.Version.ToString(), GET);

                    // Must run before the two calls below. It replaces the reference stubs with
                    // full objects, and those calls read zone.DestinationConfig.SourceSelections,
                    // each selection's Source and each source's Device.
                    CreateSourceRelations(devices, zones, sources, sourceSelections, destinationConfigs);

                    // Adds one single-speaker zone per site device that is not part of any paging,
                    // physical or paging-source zone.
                    CreateStandaloneZones(zones, siteDevices, serverSpeakers, sources, audioSite);

                    // Fills the site's paging and physical zones, their paging sources and their
                    // speaker ids.
                    CreateZones(serverSpeakers, audioSite, zones, devices);

                    // Counts are taken over all fetched zones and devices, including devices that
                    // are not on the server.
                    var infoStats = new Dictionary<string, double>
                    {
                        { "PhysicalZonesCount", zones.Count(z => z.Tags.Contains(Physical)) },
                        { "PagingZonesCount", zones.Count(z => z.Tags.Contains(Paging)) },
                        { "TotalDevicesCount", devices.Count() }
                    };

                    var infoParams = new Dictionary<string, string>
                    {
                        { "SiteId", fetchedSite.Id },
                        { "SiteApiVersion", fetchedSite.ApiVersion}
                    };

                    Tracker.Instance.TrackEvent("Audio Site Info", infoParams, infoStats);
                }
#pragma warning restore CA1305 // Specify IFormatProvider

                audioSites.Add(audioSite);
            });
            await Task.WhenAll(tasks);

            return audioSites;
        }
        /// <summary>
        /// Gives single speakers their own zones. Every site device is first added to a working
        /// list. Devices inside paging, physical or paging-source zones are then removed, as are
        /// devices that own a source of class paging. The survivors get ordinary single-speaker
        /// zones. Separately, at most one device becomes a self-paging single-speaker zone. That
        /// device must be the only child of a paging-source zone that has no child zones and whose
        /// destination config selects one of the fetched sources.
        /// </summary>
        private void CreateStandaloneZones(List<AudioZone> zones, List<AudioDevice> siteDevices, IList<Device> serverDevices, List<AudioSource> sources, AudioSiteItem site)
        {
            // A copy, so that the RemoveAll calls below leave siteDevices intact for the lookup at
            // the self-paging step.
            var allDevices = siteDevices.ToList();
            var standaloneOrPhysicalDevices = new List<AudioDevice>();

            foreach (var zone in zones.Where(z => z.Tags.Contains(Paging) || z.Tags.Contains(Physical) || z.Tags.Contains(PagingSource)))
            {
                // Devices are compared by id because the zone's child devices are still stubs at
                // this point.
                allDevices.RemoveAll(sd => zone.ChildDevices.Any(cd => cd.Id.Equals(sd.Id)));
            }
            foreach (var source in sources.Where(s => s.Class == Paging))
            {
                // source.Device is the resolved device set in CreateSourceRelations, or null when
                // no device matched. The null-conditional skips those sources.
                allDevices.RemoveAll(sd => source.Device?.Id == sd.Id);
            }

            foreach (var zone in zones.Where(z => z.Tags.Contains(PagingSource)))
            {
                if (!zone.ChildZones.Any() && zone.ChildDevices.Count == 1)
                {
                    // Compares by reference. This works because CreateSourceRelations set each
                    // selection's Source to an object from this same sources list.
                    if (sources.Any(s => zone.DestinationConfig.SourceSelections.Any(ss => ss.Source == s)))
                    {
                        var selectedDevice = zone.ChildDevices.First();
                        standaloneOrPhysicalDevices.Add(siteDevices.First(sd => sd.Id.Equals(selectedDevice.Id)));
                        // Stops after the first match, so only one self-paging device is ever
                        // added per site.
                        break;
                    }
                }
            }

            foreach (var device in allDevices)
            {
                ConfigureSingleSpeakerZone(serverDevices, site, device, false);
            }
            foreach (var device in standaloneOrPhysicalDevices)
            {
                ConfigureSingleSpeakerZone(serverDevices, site, device, true);
            }
        }
        /// <summary>
        /// Adds a single-speaker zone to site.Devices. The zone is keyed by the speaker's server
        /// object id, and the speaker is listed as its own transmit and media-clip paging source. A
        /// serial number with no server match gives Guid.Empty, as does a leader with no server
        /// match.
        /// </summary>
        private void ConfigureSingleSpeakerZone(IList<Device> serverDevices, AudioSiteItem site, AudioDevice siteDevice, bool isSelfPaging)
        {
            var leaderId = GetDeviceId(serverDevices, site.LeaderSerialNumber);
            var deviceId = GetDeviceId(serverDevices, siteDevice.Status.SerialNumber);

            var selfPagingZone = new AudioEdgeZone(deviceId.ToString(), siteDevice.Name, true, leaderId, isSelfPaging);
            selfPagingZone.TransmitPagingSources.Add(deviceId);
            selfPagingZone.MediaClipPagingSources.Add(deviceId);
            site.Devices.Add(selfPagingZone);
        }

        /// <summary>
        /// Makes one speaker in the zone act as paging source for it, and records that speaker on
        /// the zone. The steps are: keep the zone's enabled server speakers; fetch the site's
        /// sinks, devices, sources and configs from the leader; narrow them to those speakers; link
        /// the stubs; pick an intermediary; then send one patch batch. It returns false and tracks
        /// a failure event when no speakers remain, no intermediary qualifies or the batch fails.
        /// </summary>
        public async Task<bool> SetupPagingSourceForZoneAsync(IList<Device> serverSpeakers, AudioSiteItem site, AudioEdgeZone zone)
        {
            // The leader is found by server object id here, not by serial number as in
            // GetFullSiteAsync.
            var leader = serverSpeakers.FirstOrDefault(sd => sd.Id == zone.SiteLeaderObjectId.ToString());
            var zoneSpeakersInServer = serverSpeakers.Where(sd => zone.DevicesObjectIds.Any(id => id.ToString() == sd.Id));

            var deviceStates = await DeviceStateService.Instance.GetStatesForFqidsAsync(zoneSpeakersInServer.Select(d => d.UserData as VideoOS.Platform.FQID).ToList());

            // Each speaker's state is looked up by its object id, and disabled speakers are
            // dropped.
            zoneSpeakersInServer = zoneSpeakersInServer.Where(d => !deviceStates.FirstOrDefault(ds => d.Id == ds.Fqid.ObjectId.ToString()).IsDisabled)?.ToList();

            if (zoneSpeakersInServer.Any())
            {
                var fetchedSinks = await RequestSinksAsync(leader, site.Version.ToString());
                var fetchedDevices = await RequestAudioDevicesAsync(leader, site.Version.ToString());
                var fetchedSources = await RequestSourcesAsync(leader, site.Version.ToString());
                var fetchedDestinationConfigs = await RequestDestinationConfigsAsync(leader, site.Version.ToString());
                var fetchedSourceSelections = await RequestSourceSelectionsAsync(leader, site.Version.ToString());

                // Devices are matched to server speakers by serial number. The sinks and sources
                // of those devices are kept, and then the destination configs those sinks use.
                var filteredDevices = fetchedDevices.Where(fd => zoneSpeakersInServer.Any(zs => zs.SerialNumber == fd.Status.SerialNumber)).ToList();
                var filteredSinks = fetchedSinks.Where(fs => filteredDevices.Any(fd => fd.Id == fs.Device.Id)).ToList();
                var filteredSources = fetchedSources.Where(fs => filteredDevices.Any(fd => fd.Id == fs.Device.Id)).ToList();
                var filteredDestinationConfigs = fetchedDestinationConfigs.Where(fdc => filteredSinks.Any(fs => fs.DestinationConfig.Id == fdc.Id)).ToList();

                // Replaces the stub devices on the kept sources and sinks with the filtered device
                // objects. GetValidIntermediaryDevice later compares devices by reference, which
                // depends on this.
                filteredSources.ForEach(s => s.Device = filteredDevices.FirstOrDefault(fd => fd.Id == s.Device.Id));
                filteredSinks.ForEach(s => s.Device = filteredDevices.FirstOrDefault(fd => fd.Id == s.Device.Id));
                filteredSinks.ForEach(s => s.DestinationConfig = filteredDestinationConfigs.FirstOrDefault(fdc => fdc.Id == s.DestinationConfig.Id));

                // Links every selection to a source object from fetchedSources. For kept sources,
                // those objects are the same instances updated above, so their Device is the
                // filtered device.
                fetchedSourceSelections.ForEach(ss => ss.Source = fetchedSources.FirstOrDefault(s => s.Id == ss.Source?.Id));

                // Replaces each kept config's selection stubs with the linked selection objects.
                // Ids with no match become null entries.
                foreach (var destinationConfig in filteredDestinationConfigs)
                {
                    var destinationConfigSourceSelections = new List<AudioSourceSelection>();
                    foreach (var sourceSelection in destinationConfig.SourceSelections)
                    {
                        destinationConfigSourceSelections.Add(fetchedSourceSelections.FirstOrDefault(fss => fss.Id == sourceSelection.Id));
                    }
                    destinationConfig.SourceSelections.Clear();
                    destinationConfig.SourceSelections.AddRange(destinationConfigSourceSelections);
                }

                var intermediarySink = GetValidIntermediaryDevice(filteredDevices, filteredSinks);

                if (intermediarySink != null)
                {

                    var json = CreatePagingSourceTransaction(intermediarySink, zone, fetchedSources, fetchedSourceSelections);
                    // Sends all operations from the transaction in one request. The zone is only
                    // updated when that request succeeds.
                    if (await RequestBatchAsync(leader, site.Version.ToString(), json))
                    {
                        var intermediaryDeviceId = GetDeviceId(serverSpeakers, intermediarySink.Device.Status.SerialNumber);
                        // The zone is only updated when the intermediary's serial number maps to a
                        // server device. The method still returns true when it does not, because
                        // the device side already changed.
                        if (intermediaryDeviceId != Guid.Empty)
                        {
                            zone.TransmitPagingSources.Add(intermediaryDeviceId);
                            zone.MediaClipPagingSources.Add(intermediaryDeviceId);

                            zone.TransmitPagingSourcesIps.Add(intermediarySink.Device.Status.IpAddress);
                            zone.MediaClipPagingSourcesIps.Add(intermediarySink.Device.Status.IpAddress);
                        }
                        return true;
                    }
                    else
                    {
                        Tracker.Instance.TrackEvent("Failed Paging Setup", "Error", "The API transaction failed");
                    }
                }
                else
                {
                    Tracker.Instance.TrackEvent("Failed Paging Setup", "Error", "No intermediary candidate found");
                    Log.Info("Could not setup paging for zone since no valid intermediary device found.");
                }
            }
            else
            {
                Tracker.Instance.TrackEvent("Failed Paging Setup", "Error", "No speakers in zone");
            }

            return false;
        }

        /// <summary>
        /// Builds the JSON-patch list that turns the intermediary's VAPIXAudio and VAPIXMediaClip
        /// sources into paging sources for the zone. For each of the two source types it does the
        /// following: adds a new paging-source zone whose child is the target zone; stores its
        /// settings in the datastore; retunes the source; detaches the source from the
        /// intermediary's own sink; and gives the new zone a destination config that selects that
        /// source. It returns null when no intermediary is given.
        /// </summary>
        private string CreatePagingSourceTransaction(AudioSink intermediarySink, AudioEdgeZone zone, List<AudioSource> sources, List<AudioSourceSelection> sourceSelections)
        {
            string jsonString = null;

            if (intermediarySink != null)
            {
                var sourceTypes = new List<string> { VAPIXAudio, VAPIXMediaClip };

                var operations = new List<JsonPatchOperation>();
                // Null and default-valued members are left out, so the added objects carry only
                // the fields set below.
                var serializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore };

                var pagingSourceSelections = sourceSelections.Where(ss =>
                    (ss.Source?.RegisteredName == VAPIXAudio || ss.Source?.RegisteredName == VAPIXMediaClip) && ss.Source?.Class != "localSources");
                // The new selections must outrank existing paging selections, so the priority
                // starts one below their lowest Prio. For example, if the lowest existing Prio is
                // 100, the first type gets 99 and the second gets 98. With no existing paging
                // selections, they get 4999 and 4998.
                int sourcePriority = pagingSourceSelections.Any() ? pagingSourceSelections.Min(pss => pss.Prio) - 1 : 4999;
                foreach (var sourceType in sourceTypes)
                {
                    var newZone = new AudioZone
                    {
                        ObjectType = "zone",
                        Name = zone.Name,
                        Tags = new List<string> { PagingSource },
                        ChildZones = new List<AudioZone> { new AudioZone(zone.Id, "reference") }, //We add the target zone here
                        ChildDevices = new List<AudioDevice>(),
                        ChildSinks = new List<AudioSink>()
                    };
                    // Fresh GUIDs name every new zone, config and selection. Later operations in
                    // the same batch refer to them by these ids.
                    var newZoneId = Guid.NewGuid().ToString();
                    operations.Add(new JsonPatchOperation("add", ZonesEndpoint + "/" + newZoneId, newZone));

                    // Stores the priority, source type and fixed profiles for the new zone under
                    // its id in the device datastore, through a merge operation.
                    var datastore = JToken.Parse("{\"AudioManagerEdge\":{\"audioSiteData\":{\"zones\":{\"" + newZoneId + "\":{" +
                        $@"""prio"": {sourcePriority}," +
                        @"""sourceType"": """ + sourceType + @""",
                        ""fullDuplex"": false,
                        ""soundProfile"": ""default"",
                        ""latencyProfile"": ""default""}}}}}"
                    );
                    operations.Add(new JsonPatchOperation("merge", "/datastore", datastore));

                    // The intermediary must own a source of this type. GetValidIntermediaryDevice
                    // only picks a sink whose selections cover both types with the device's own
                    // sources.
                    var newSource = sources.First(s => s.Device.Id == intermediarySink.Device.Id && s.RegisteredName == sourceType);
                    operations.Add(new JsonPatchOperation("replace", SourcesEndpoint + "/" + newSource.Id + "/class", Paging));
                    operations.Add(new JsonPatchOperation("replace", SourcesEndpoint + "/" + newSource.Id + "/soundProfile", "speechClarity"));
                    operations.Add(new JsonPatchOperation("replace", SourcesEndpoint + "/" + newSource.Id + "/latency", "low"));
                    operations.Add(new JsonPatchOperation("replace", SourcesEndpoint + "/" + newSource.Id + "/gainOffset", 0));

                    //Remove the existing relation so that it can be replaced
                    var existingSourceSelection = intermediarySink.DestinationConfig.SourceSelections.First(ss => ss.Source.RegisteredName == sourceType);
                    operations.Add(new JsonPatchOperation("remove", SourceSelectionsEndpoint + "/" + existingSourceSelection.Id, null));

                    string deviceDestinationConfigId = DestinationConfigsEndpoint + "/" + intermediarySink.DestinationConfig.Id + SourceSelectionsEndpoint;

                    // Empties the intermediary sink's selection list, so the source no longer
                    // plays on the intermediary itself.
                    operations.Add(new JsonPatchOperation("replace", deviceDestinationConfigId, new List<AudioSourceSelection>()));

                    var newDestinationConfig = new AudioDestinationConfig
                    {
                        ObjectType = "destinationConfig",
                        Enabled = true
                    };
                    var newDestinationConfigId = Guid.NewGuid().ToString();
                    operations.Add(new JsonPatchOperation("add", DestinationConfigsEndpoint + "/" + newDestinationConfigId, newDestinationConfig));

                    var newDestinationConfigRef = new AudioDestinationConfig
                    {
                        ObjectType = "reference",
                        Id = newDestinationConfigId
                    };
                    // Points the new zone at the new config by id, again as a reference object.
                    operations.Add(new JsonPatchOperation("replace", ZonesEndpoint + "/" + newZoneId + "/destinationConfig", newDestinationConfigRef));

                    var pagingSourceSelection = new AudioSourceSelection
                    {
                        ObjectType = "sourceSelection",
                        Enabled = true,
                        Prio = sourcePriority,
                        Source = new AudioSource { ObjectType = "reference", Id = newSource.Id }
                    };

                    var pagingSourceSelectionId = Guid.NewGuid().ToString();

                    operations.Add(new JsonPatchOperation("add", SourceSelectionsEndpoint + "/" + pagingSourceSelectionId, pagingSourceSelection));

                    var list = new List<AudioSourceSelection>
                            {
                                new AudioSourceSelection { ObjectType = "reference", Id = pagingSourceSelectionId }
                            };

                    operations.Add(new JsonPatchOperation("replace", DestinationConfigsEndpoint + "/" + newDestinationConfigId + SourceSelectionsEndpoint, list));

                    // The second source type gets the next lower priority.
                    sourcePriority--;
                }

                jsonString = JsonConvert.SerializeObject(operations, serializerSettings);
                // Each operation is also written to the debug log.
                operations.ForEach(operation => Log.Debug(operation.ToString()));
            }
            return jsonString;
        }

        /// <summary>
        /// Picks the first device, in list order, whose sink qualifies. The sink's destination
        /// config must select both a VAPIXAudio and a VAPIXMediaClip source, and every selected
        /// source must belong to that same device. It returns null when none qualifies.
        /// </summary>
        private AudioSink GetValidIntermediaryDevice(List<AudioDevice> devices, List<AudioSink> sinks)
        {
            foreach (var device in devices)
            {
                var sink = sinks.FirstOrDefault(fs => fs.Device.Id == device.Id);

                if (
                    sink?.DestinationConfig != null &&
                    sink.DestinationConfig.SourceSelections.Any() &&
                    sink.DestinationConfig.SourceSelections.Any(ss => ss.Source.RegisteredName == VAPIXAudio) &&
                    sink.DestinationConfig.SourceSelections.Any(ss => ss.Source.RegisteredName == VAPIXMediaClip) &&
                    sink.DestinationConfig.SourceSelections.All(ss => ss.Source.Device == device))
                {
                    return sink;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks each usable server speaker which site it belongs to and returns one site per id.
        /// Requests run concurrently. Null results and sites whose leader serial is not on the
        /// server are dropped. A site without a leader is only kept when no result with the same id
        /// has a leader, and only once.
        /// </summary>
        private async Task<List<AudioSite>> GetSitesInMilestoneSystemAsync(IList<Device> serverSpeakers)
        {
            var audioSites = new List<AudioSite>();
            var deviceStates = await DeviceStateService.Instance.GetStatesForFqidsAsync(serverSpeakers.Select(d => d.UserData as VideoOS.Platform.FQID).ToList());

            var filteredSpeakers = new List<Device>();

            foreach (var speaker in serverSpeakers)
            {
                var deviceState = deviceStates.FirstOrDefault(ds => speaker.Id == ds.Fqid.ObjectId.ToString());
                // By operator precedence this reads as (enabled and OK) or not responding. Only
                // speakers in one of those two states are queried.
                if (!deviceState.IsDisabled && deviceState.DeviceStatus.Equals(DeviceStatus.OK) ||
                    deviceState.DeviceStatus.Equals(DeviceStatus.NotResponding))
                {
                    filteredSpeakers.Add(speaker);
                }
            }

            var tasks = filteredSpeakers.Select(async (speaker) =>
            {
                // Each call does a discovery request and then a sites request against that
                // speaker.
                return await RequestAudioSiteAsync(speaker);
            });

            var results = await Task.WhenAll(tasks);
            var filteredResults = results.Where(s => s != null);
            foreach (var site in filteredResults.Where(s => serverSpeakers.Any(d => d.SerialNumber.Equals(s?.LeaderSerialNumber))))
            {
                if (site.Leader == null)
                {
                    //If filteredResults contains same site id but with a valid leader skip!
                    if (!filteredResults.Any(s => s.Id.Equals(site.Id) && s.Leader != null))
                    {

                        //If audioSites contains same site id skip - there can only be one site per group!
                        if (!audioSites.Any(s => s.Id.Equals(site.Id)))
                        {
                            // Several speakers in the same site return the same site id. Without
                            // this check, leaderless sites would be added once per speaker.
                            audioSites.Add(site);
                        }
                    }
                }
                else
                {
                    // Sites with a leader are added without an id check. The Distinct below is the
                    // only step that removes duplicates among them.
                    audioSites.Add(site);
                }
            }

            //Remove possible duplicates
            audioSites = audioSites.Distinct().ToList();

            return audioSites;
        }

        #region Helpers
        /// <summary>
        /// Resolves the id-only stubs from the API into shared object references. Source devices,
        /// selection sources and config selections are replaced, and for paging-source zones so are
        /// the destination config and child zones. A stub with no match becomes null. Later code
        /// compares these objects by reference.
        /// </summary>
        private void CreateSourceRelations(List<AudioDevice> devices, List<AudioZone> zones, List<AudioSource> sources, List<AudioSourceSelection> sourceSelections, List<AudioDestinationConfig> destinationConfigs)
        {
            sources.ForEach(s => s.Device = devices.FirstOrDefault(d => d.Id == s.Device.Id));
            sourceSelections.ForEach(ss => ss.Source = sources.FirstOrDefault(s => s.Id == ss.Source?.Id));

            foreach (var config in destinationConfigs)
            {
                for (int i = 0; i < config.SourceSelections.Count; i++)
                {
                    // The list entries are replaced in place, so the config keeps its list
                    // instance.
                    config.SourceSelections[i] = sourceSelections.FirstOrDefault(fss => fss.Id.Equals(config.SourceSelections[i].Id));
                }
            }

            foreach (var zone in zones.Where(fz => fz.Tags.Contains(PagingSource)))
            {
                // When the zone has no destination config, its id is null and the lookup gives
                // null.
                zone.DestinationConfig = destinationConfigs.FirstOrDefault(fdc => fdc.Id.Equals(zone.DestinationConfig?.Id));

                for (int i = 0; i < zone.ChildZones.Count; i++)
                {
                    // Child zones resolve to any fetched zone, whatever its tags.
                    zone.ChildZones[i] = zones.FirstOrDefault(fz => fz.Id.Equals(zone.ChildZones[i].Id));
                }
            }
        }
        /// <summary>
        /// Builds the site's paging and physical zones. A child of a paging-source zone whose
        /// config selects a VAPIXAudio or VAPIXMediaClip source gets the device of the
        /// highest-priority selected source as its transmit or media-clip paging source. Paging and
        /// physical zones without such a parent are then added with no sources. Finally every zone
        /// gets the server ids of its speakers.
        /// </summary>
        private void CreateZones(IList<Device> serverDevices, AudioSiteItem site, List<AudioZone> fetchedZones, List<AudioDevice> fetchedDevices)
        {
            foreach (var pagingSourceZone in fetchedZones.Where(pzz => pzz.Tags.Contains(PagingSource)))
            {
                if (pagingSourceZone.DestinationConfig != null && pagingSourceZone.DestinationConfig.SourceSelections.Any(ss => ss.Source.RegisteredName == VAPIXMediaClip || ss.Source.RegisteredName == VAPIXAudio))
                {
                    foreach (var childZone in pagingSourceZone.ChildZones.Where(cz => cz.Tags.Contains(Paging) || cz.Tags.Contains(Physical)))
                    {
                        // The lookup goes to the paging list or the physical list depending on the
                        // child's tag. A child tagged both ways is treated as a paging zone.
                        AudioEdgeZone zone = childZone.Tags.Contains(Paging) ? site.PagingZones.FirstOrDefault(pz => pz.Id.ToString() == childZone.Id) : site.PhysicalZones.FirstOrDefault(pz => pz.Id.ToString() == childZone.Id);

                        if (zone == null)
                        {
                            var leaderId = GetDeviceId(serverDevices, site.LeaderSerialNumber);
                            zone = new AudioEdgeZone(childZone.Id, childZone.Name, false, leaderId, false);

                            if (childZone.Tags.Contains(Paging))
                            {
                                site.PagingZones.Add(zone);
                            }
                            else
                            {
                                site.PhysicalZones.Add(zone);
                            }
                        }

                        // Sorting is by descending Prio, so the selection with the largest Prio
                        // value is the one chosen.
                        var selectedSourceSelection = pagingSourceZone.DestinationConfig.SourceSelections.OrderByDescending(i => i.Prio).FirstOrDefault().Source;
                        var deviceId = GetDeviceId(serverDevices, selectedSourceSelection.Device.Status.SerialNumber);
                        // Anything other than VAPIXAudio is treated as a media-clip source.
                        if (selectedSourceSelection.RegisteredName == VAPIXAudio)
                        {
                            zone.TransmitPagingSources.Add(deviceId);
                            zone.TransmitPagingSourcesIps.Add(selectedSourceSelection.Device.Status.IpAddress);
                        }
                        else
                        {
                            zone.MediaClipPagingSources.Add(deviceId);
                            zone.MediaClipPagingSourcesIps.Add(selectedSourceSelection.Device.Status.IpAddress);
                        }
                    }
                }
            }
            foreach (var zone in fetchedZones.Where(z => z.Tags.Contains(Paging) || z.Tags.Contains(Physical)))
            {
                // Adds zones that no paging-source zone pointed to, so every paging and physical
                // zone on the device appears in the site.
                if (!site.PagingZones.Any(pz => pz.Id == zone.Id) && !site.PhysicalZones.Any(pz => pz.Id == zone.Id))
                {
                    var teamLeaderId = GetDeviceId(serverDevices, site.LeaderSerialNumber);
                    var siteZone = new AudioEdgeZone(zone.Id, zone.Name, false, teamLeaderId, false);

                    if (zone.Tags.Contains(Paging))
                    {
                        site.PagingZones.Add(siteZone);
                    }
                    else
                    {
                        site.PhysicalZones.Add(siteZone);
                    }
                }
            }
            // GetZoneSpeakers returns devices with their server object id set. Devices with no
            // server match keep whatever id they already had.
            site.PagingZones.ForEach(z => z.DevicesObjectIds.AddRange(GetZoneSpeakers(z, fetchedZones, fetchedDevices, serverDevices).Select(d => d.MilestoneObjectId)));
            site.PhysicalZones.ForEach(z => z.DevicesObjectIds.AddRange(GetZoneSpeakers(z, fetchedZones, fetchedDevices, serverDevices).Select(d => d.MilestoneObjectId)));
        }
        /// <summary>
        /// Returns the speakers of one site zone. This is the matching fetched zone's own child
        /// devices, plus, for a paging zone, the child devices of its direct paging or physical
        /// child zones. As a side effect, every paging and physical zone in fetchedZones has its
        /// child stubs replaced with full objects. Repeated calls work on already-linked objects
        /// and produce the same lists.
        /// </summary>
        private List<AudioDevice> GetZoneSpeakers(AudioEdgeZone zone, List<AudioZone> fetchedZones, List<AudioDevice> fetchedDevices, IList<Device> serverDevices)
        {
            var devices = new List<AudioDevice>();

            var zones = fetchedZones.Where(fz => fz.Tags.Contains(Paging) || fz.Tags.Contains(Physical));

            foreach (var currentZone in zones)
            {
                var childZones = new List<AudioZone>();
                foreach (var childZone in currentZone.ChildZones)
                {
                    // Child zones that are not paging or physical zones are left out here.
                    childZones.AddRange(zones.Where(fz => fz.Id.Equals(childZone.Id)));
                }
                var childDevices = new List<AudioDevice>();
                foreach (var childDevice in currentZone.ChildDevices)
                {
                    // A child device id with no match adds a null entry.
                    childDevices.Add(fetchedDevices.FirstOrDefault(fd => fd.Id.Equals(childDevice.Id)));
                }
                currentZone.ChildZones.Clear();
                currentZone.ChildZones.AddRange(childZones);
                currentZone.ChildDevices.Clear();
                currentZone.ChildDevices.AddRange(childDevices);
            }

            // Site zone ids and fetched zone ids are both compared with Equals here.
            var fetchedZone = zones.FirstOrDefault(z => z.Id.Equals(zone.Id));

            if (fetchedZone != null)
            {
                devices.AddRange(fetchedZone.ChildDevices);

                if (fetchedZone.Tags.Contains(Paging))
                {
                    // Only one level of child zones is followed. Devices in grandchild zones are
                    // not included.
                    fetchedZone.ChildZones.ForEach(cz => devices.AddRange(cz.ChildDevices));
                }

                foreach (var device in devices)
                {
                    var serverDeviceId = GetDeviceId(serverDevices, device.Status.SerialNumber);
                    if (serverDeviceId != Guid.Empty)
                    {
                        device.MilestoneObjectId = serverDeviceId;
                    }
                }
            }
            return devices;
        }
        /// <summary>
        /// Maps a serial number to the object id in the matching server device's FQID. It returns
        /// Guid.Empty when no device has that serial or its UserData is not an FQID.
        /// </summary>
        private Guid GetDeviceId(IList<Device> devices, string serialNumber)
        {
            Guid id = Guid.Empty;
            if (devices.FirstOrDefault(d => d.SerialNumber == serialNumber)?.UserData is VideoOS.Platform.FQID fqid)
            {
                id = fqid.ObjectId;
            }
            return id;
        }

        /// <summary>
        /// Builds the request URL. For example, apiVersion 1.2, endpoint /zones and id abc give
        /// ApiPath followed by 1.2/zones/abc. An empty id leaves off the trailing "/id".
        /// </summary>
        private string CreateApiUrl(string apiVersion, string endpoint = "", string id = "")
        {
#pragma warning disable CA1305 // Specify IFormatProvider
            return string.IsNullOrEmpty(id) ? ApiPath + apiVersion + endpoint : ApiPath + apiVersion + endpoint + "/" + id;
#pragma warning restore CA1305 // Specify IFormatProvider
        }
        #endregion
    }
}
