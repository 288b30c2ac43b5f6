/*
 * Starts two speaker servers from a generated site file, finds the speakers through the edge
 * control, and checks that the audio site service reads the leader's site, zones and paging
 * sources and writes a paging setup back to it. EdgeSite writes site.json into a new temporary
 * folder and loads it. It closes the device state service and then starts one camera server per
 * speaker hardware entry. Dispose stops both servers and closes the service again. Only the
 * lobby's entry carries an audioSite block (site, devices, zones and routing), so every site read
 * and write in these tests goes through the lobby as leader. The tests share an xUnit collection,
 * so they do not run in parallel with other tests in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi;
using CameraAssistantExtension.Speaker.AudioEdge.Forms;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.Stubs.Camera;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The speaker manager's edge mode through its services: the VMS speakers are found as the edge control finds them, the
    /// audio site their leader serves is read, and paging is set up for a physical zone, on speakers served by the camera
    /// stand-in (lobby leads the site "Front building" with the physical zone "Front" of both speakers).
    /// </summary>
    [Collection("VideoOS site")]
    public class SpeakerEdgeTests
    {
        /// <summary>
        /// Speaker appends the short id and then "01" for the hardware or "11" for its speaker
        /// child, so "5" yields these lobby ids and "6" yields the yard speaker id.
        /// </summary>
        private static readonly Guid LobbyHardwareId = new Guid("5c2a5b00-0000-4000-8000-000000000501");
        private static readonly Guid LobbySpeakerId = new Guid("5c2a5b00-0000-4000-8000-000000000511");
        private static readonly Guid YardSpeakerId = new Guid("5c2a5b00-0000-4000-8000-000000000611");

        [Fact]
        public void TheLeadersSiteListsItsZoneAndPagingSetUpForItIsKeptByTheLeader()
        {
            using (var site = new EdgeSite())
            {
                var speakers = AudioManagerEdgeControl.FindSpeakersAsync().Result;
                var service = new AudioSiteApiService();

                var audioSite = Assert.Single(service.GetFullSiteAsync(speakers).Result);
                var front = Assert.Single(audioSite.PhysicalZones);
                Assert.Equal("Front building", audioSite.Name);
                Assert.Equal(new Version(3, 8), audioSite.Version);
                Assert.Equal("Front", front.Name);
                // The ids are sorted first so the check does not depend on the zone's device
                // order; the lobby id sorts first because the two ids differ first at 05 against
                // 06.
                Assert.Equal(new[] { LobbySpeakerId, YardSpeakerId }, front.DevicesObjectIds.OrderBy(i => i));
                // Before setup there are no paging sources, because Routing creates only sources
                // of class "localSources" and no zone is tagged for paging.
                Assert.Empty(front.TransmitPagingSources);

                Assert.True(service.SetupPagingSourceForZoneAsync(speakers, audioSite, front).Result);

                // After setup, the leader's stored zones tagged pagingSource are checked: two are
                // expected, and each has zone-front as its only child zone.
                var pagingZones = site.Lobby.AudioSite.Objects("zones").Where(z => z["tags"].Any(t => (string)t == "pagingSource")).ToList();
                Assert.Equal(2, pagingZones.Count);
                Assert.All(pagingZones, z => Assert.Equal("zone-front", (string)z["childZones"].Single()["id"]));
                // The routing built by Routing gave the lobby only localSources, so these two
                // "paging" sources on dev-lobby must have been added by the setup.
                Assert.Equal(new[] { "paging", "paging" }, site.Lobby.AudioSite.Objects("sources").Where(s => (string)s["device"]["id"] == "dev-lobby").Select(s => (string)s["class"]));
                // Reading the site again through the same speaker list shows that the lobby now
                // serves as both the transmit and the media-clip paging source for Front.
                var reread = Assert.Single(Assert.Single(service.GetFullSiteAsync(speakers).Result).PhysicalZones);
                Assert.Equal(new[] { LobbySpeakerId }, reread.TransmitPagingSources);
                Assert.Equal(new[] { LobbySpeakerId }, reread.MediaClipPagingSources);
            }
        }

        [Fact]
        public void AnUnreachableLeaderGivesNoSite()
        {
            using (var site = new EdgeSite())
            {
                var speakers = AudioManagerEdgeControl.FindSpeakersAsync().Result;
                // This stops the leader's server before the site is read; the expected result is
                // an empty list of sites, not an exception.
                site.Lobby.Dispose();

                Assert.Empty(new AudioSiteApiService().GetFullSiteAsync(speakers).Result);
            }
        }

        [Fact]
        public void PagingIsSetUpThroughTheZonesOtherSpeakerWhenTheFirstHasNoSink()
        {
            // With routed set to "yard", Routing builds a sink, sources and a destination config
            // only for the yard, so the lobby has no sink and the setup is expected to use the
            // yard.
            using (new EdgeSite(routed: "yard"))
            {
                var speakers = AudioManagerEdgeControl.FindSpeakersAsync().Result;
                var service = new AudioSiteApiService();
                var audioSite = Assert.Single(service.GetFullSiteAsync(speakers).Result);

                Assert.True(service.SetupPagingSourceForZoneAsync(speakers, audioSite, Assert.Single(audioSite.PhysicalZones)).Result);

                Assert.Equal(new[] { YardSpeakerId }, Assert.Single(Assert.Single(service.GetFullSiteAsync(speakers).Result).PhysicalZones).TransmitPagingSources);
            }
        }

        [Fact]
        public void APagingZoneWithAnUntaggedChildZoneListsTheSpeakersOfItsPhysicalZone()
        {
            // This text is appended after zone-front inside the zones array, which is why it
            // starts with a comma. zone-all is tagged paging and has Front and Hall as children;
            // Hall has no tags and no devices.
            using (new EdgeSite(@", { ""type"": ""zone"", ""id"": ""zone-all"", ""niceName"": ""All"", ""tags"": [ ""paging"" ], ""childSinks"": [], ""childDevices"": [],
                                       ""childZones"": [ { ""type"": ""reference"", ""id"": ""zone-front"" }, { ""type"": ""reference"", ""id"": ""zone-hall"" } ] },
                                     { ""type"": ""zone"", ""id"": ""zone-hall"", ""niceName"": ""Hall"", ""tags"": [], ""childZones"": [], ""childSinks"": [], ""childDevices"": [] }"))
            {
                var audioSite = Assert.Single(new AudioSiteApiService().GetFullSiteAsync(AudioManagerEdgeControl.FindSpeakersAsync().Result).Result);

                var all = Assert.Single(audioSite.PagingZones);
                Assert.Equal("All", all.Name);
                // All's devices are expected to be exactly the two speakers of the physical zone
                // Front; the untagged Hall adds none.
                Assert.Equal(new[] { LobbySpeakerId, YardSpeakerId }, all.DevicesObjectIds.OrderBy(i => i));
            }
        }

        /// <summary>
        /// Two speakers on 127.0.0.41 (lobby, the leader) and 127.0.0.42 (yard), Basic, free ports; zones are added after the
        /// physical zone "Front", and routed names the speakers that have a sink and sources.
        /// </summary>
        private sealed class EdgeSite : IDisposable
        {
            /// <summary>
            /// Only the yard server is private; the lobby is exposed as Lobby so that tests can
            /// inspect its audio site or stop it.
            /// </summary>
            private readonly CameraServer yard;

            public EdgeSite(string zones = "", string routed = "lobby,yard")
            {
                // A new GUID in the folder name gives each EdgeSite its own site.json.
                var folder = Path.Combine(Path.GetTempPath(), "telvonex-edge-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "site.json"), @"{
  ""name"": ""Speaker edge test site"",
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""5c2a5b00-0000-4000-8000-000000000001"", ""name"": ""Management"", ""type"": ""XPCO"", ""host"": ""127.0.0.1"", ""port"": 18281,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""5c2a5b00-0000-4000-8000-000000000002"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18281,
      ""children"": [
        " + Speaker("5", "Lobby", "41", @",
          ""audioSite"": {
            ""version"": ""3.8"",
            ""sites"": [ { ""type"": ""site"", ""id"": ""site-1"", ""niceName"": ""Front building"", ""leaderAddress"": ""127.0.0.41"", ""leaderSerialNumber"": ""ACCC8E000541"",
                         ""leader"": { ""type"": ""reference"", ""id"": ""dev-lobby"" }, ""audioSiteVersion"": ""1.4"" } ],
            ""devices"": [ " + AudioDevice("lobby", "Lobby speaker", "41", "5") + ", " + AudioDevice("yard", "Yard speaker", "42", "6") + @" ],
            ""zones"": [ { ""type"": ""zone"", ""id"": ""zone-front"", ""niceName"": ""Front"", ""tags"": [ ""physical"" ], ""childZones"": [], ""childSinks"": [],
                         ""childDevices"": [ { ""type"": ""reference"", ""id"": ""dev-lobby"" }, { ""type"": ""reference"", ""id"": ""dev-yard"" } ] }" + zones + @" ],
            " + Routing(routed.Split(',')) + @"
          }") + @",
        " + Speaker("6", "Yard", "42", string.Empty) + @"
      ]
    } ]
  },
  ""users"": [ { ""name"": ""operator"" } ]
}");
                Site = SiteFile.Load(Path.Combine(folder, "site.json"));
                DeviceStateService.Close();
                // Each server receives its hardware entry and that entry's raw JSON, which for the
                // lobby includes the audioSite block.
                Lobby = CameraServer.Start(Site.Find(LobbyHardwareId, Kind.Hardware), Site.JsonOf(LobbyHardwareId));
                var yardId = new Guid("5c2a5b00-0000-4000-8000-000000000601");
                yard = CameraServer.Start(Site.Find(yardId, Kind.Hardware), Site.JsonOf(yardId));
            }

            public SiteFile Site { get; }

            public CameraServer Lobby { get; }

            public void Dispose()
            {
                Lobby.Dispose();
                yard.Dispose();
                DeviceStateService.Close();
            }

            private static string Speaker(string id, string name, string host, string camera)
            {
                // The camera argument is inserted right after the parameters object inside
                // "camera", so it must be empty or begin with a comma. Each call takes a new
                // FreePort for the speaker's address.
                return @"{
          ""kind"": ""Hardware"", ""id"": ""5c2a5b00-0000-4000-8000-000000000" + id + @"01"", ""name"": """ + name + @" speaker hardware"",
          ""properties"": { ""Address"": ""http://127.0.0." + host + ":" + FreePort() + @"/"", ""UserName"": ""root"", ""Password"": ""pass-" + id + @""", ""AuthenticationType"": ""Basic"",
                           ""Model"": ""TELVONEX C1310"", ""MacAddress"": ""AC:CC:8E:00:0" + id + ":" + host + @""" },
          ""camera"": { ""parameters"": { ""AudioSource.A0.OutputGain"": ""0"" }" + camera + @" },
          ""children"": [ { ""kind"": ""Speaker"", ""id"": ""5c2a5b00-0000-4000-8000-000000000" + id + @"11"", ""name"": """ + name + @" speaker"", ""properties"": { ""Channel"": ""0"" } } ]
        }";
            }

            private static string AudioDevice(string id, string name, string host, string serial)
            {
                // The serial number is built as the prefix followed by the serial and host
                // arguments, so the lobby's ("5", "41") matches the leaderSerialNumber in the site
                // entry.
                return @"{ ""type"": ""device"", ""id"": ""dev-" + id + @""", ""niceName"": """ + name + @""", ""status"": { ""ipAddress"": ""127.0.0." + host + @""", ""serialNumber"": ""ACCC8E000" + serial + host + @""" } }";
            }

            /// <summary>Each device's sink, its own audio and clip sources, and the destination config selecting both.</summary>
            private static string Routing(params string[] devices)
            {
                JObject Reference(string id) => new JObject { ["type"] = "reference", ["id"] = id };
                // For each routed name d, this builds sink-d, which points to dev-d and dc-d; two
                // localSources, src-d-VAPIXAudio and src-d-VAPIXMediaClip; one selection per
                // source at priority 10; and dc-d, which selects both. For "lobby,yard" that gives
                // 2 sinks, 4 sources, 4 selections and 2 configs.
                var routing = new JObject
                {
                    ["sinks"] = new JArray(devices.Select(d => new JObject { ["type"] = "sink", ["id"] = "sink-" + d, ["device"] = Reference("dev-" + d), ["destinationConfig"] = Reference("dc-" + d) })),
                    ["sources"] = new JArray(devices.SelectMany(d => new[] { "VAPIXAudio", "VAPIXMediaClip" }.Select(n => new JObject
                    {
                        ["type"] = "source", ["id"] = "src-" + d + "-" + n, ["registeredName"] = n, ["class"] = "localSources", ["device"] = Reference("dev-" + d)
                    }))),
                    ["sourceSelections"] = new JArray(devices.SelectMany(d => new[] { "VAPIXAudio", "VAPIXMediaClip" }.Select(n => new JObject
                    {
                        ["type"] = "sourceSelection", ["id"] = "ss-" + d + "-" + n, ["prio"] = 10, ["enabled"] = true, ["source"] = Reference("src-" + d + "-" + n)
                    }))),
                    ["destinationConfigs"] = new JArray(devices.Select(d => new JObject
                    {
                        ["type"] = "destinationConfig", ["id"] = "dc-" + d, ["enabled"] = true,
                        ["sourceSelections"] = new JArray(Reference("ss-" + d + "-VAPIXAudio"), Reference("ss-" + d + "-VAPIXMediaClip"))
                    }))
                };
                var text = routing.ToString(Formatting.None);
                // Removing the first and last characters strips the object's braces, so its four
                // properties can be spliced into the audioSite object of the template.
                return text.Substring(1, text.Length - 2);
            }

            private static int FreePort()
            {
                // Port 0 lets the system choose a free port; the listener is stopped right away so
                // the camera server can bind that port later.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }
        }
    }
}
