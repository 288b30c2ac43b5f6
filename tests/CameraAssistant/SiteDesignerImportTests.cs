/*
 * Drives the Site Designer import without its views. A single SiteDesignImportWizardData object
 * carries the design, the VMS devices and the pairs from one step to the next.
 * ProjectOverviewViewModel.LoadAsync fills the design and device lists, either from file content
 * or from the design server by access code. The tests then pair devices by short model, run
 * configuration services one after another, flatten their nested results, and check what reached
 * the site's JSON. For the access-code path, FreePort and an environment variable point the
 * overview at a local design server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner;
using CameraAssistantExtension.SiteDesigner.Services;
using CameraAssistantExtension.SiteDesigner.UI;
using CameraAssistantExtension.SiteDesigner.UI.DevicePairing;
using CameraAssistantExtension.SiteDesigner.UI.Step2;
using Newtonsoft.Json.Linq;
using Telvonex.Stubs.DesignServer;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The Site Designer import wizard's work without its WPF views: the overview step loads the design (a
    /// local .asds file or, by access code, the design server stand-in) and the VMS devices, and the apply step's
    /// services write the design to the site through the configuration API stand-in.
    /// </summary>
    [Collection("VideoOS site")]
    public class SiteDesignerImportTests
    {
        /// <summary>
        /// Used both as a code sent to the design server and as the file name of the design file in
        /// DesignsFolder.
        /// </summary>
        private const string AccessCode = "AB12-CD34-EF56";

        /// <summary>
        /// The design files are in a "designs" folder next to the design server's assembly.
        /// </summary>
        private static string DesignsFolder => Path.Combine(Path.GetDirectoryName(typeof(DesignServer).Assembly.Location), "designs");

        [Fact]
        public void ADesignFileIsAppliedToThePairedDevicesOfTheSite()
        {
            using (var site = new CameraAssistantSite())
            {
                // With the file content set and no access code, the overview reads the design from
                // this text.
                var data = new SiteDesignImportWizardData { SiteDesignerFileContent = File.ReadAllText(Path.Combine(DesignsFolder, AccessCode + ".asds")) };
                var overview = new ProjectOverviewViewModel();
                overview.LoadAsync(data, CancellationToken.None).Wait();
                // If the load is not valid, the design and VMS error tooltips together become the
                // failure message.
                Assert.True(overview.IsValid, overview.DesignErrorToolTip + overview.VmsErrorToolTip);
                Assert.Equal("Warehouse north", overview.DesignName);

                // Pairing as the pairing step offers it: each VMS device with the design device of its model.
                data.PairedDevices = data.VmsDevices
                    .Select(v => (Vms: v, Design: data.SiteDesign.Settings.Items.Devices.FirstOrDefault(d => DevicePairingHelper.GetShortModel(v.Model) == DevicePairingHelper.GetShortModel(d.ShortName))))
                    .Where(p => p.Design != null)
                    .Select(p => new PairedDevice(p.Vms, p.Design))
                    .ToList();
                // Both VMS devices found a design device of their model.
                Assert.Equal(2, data.PairedDevices.Count);

                // The apply step's services, in its order.
                var settings = data.SiteDesign.Settings;
                // The later checks rely on output from earlier services: the recording rule refers
                // to the time profile, and the camera refers to a storage.
                var services = new List<ISiteDesignerConfigurationService>
                {
                    new SiteDesignerStorageConfigService(data.PairedDevices),
                    new SiteDesignerScheduleConfigService(settings.Items.Devices, settings.Schedules),
                    new SiteDesignerDeviceInfoConfigService(data.PairedDevices, settings.Maps),
                    new SiteDesignerStreamConfigService(data.PairedDevices),
                    new SiteDesignerRecordingRulesConfigService(data.PairedDevices, settings.Schedules),
                };
                // Select is lazy, so ToList is what runs the services, one after another in list
                // order.
                var results = services.Select(s => s.Run(CancellationToken.None, null)).ToList();

                // Flatten includes nested child results, so a failure anywhere is listed with its
                // title and description.
                Assert.Empty(Flatten(results).Where(r => r.Type != ResultType.Success).Select(r => r.Title + ": " + r.Description));
                var json = site.Site.Json;
                var storages = json["storages"].Select(s => (string)s["name"]).ToList();
                Assert.Contains("Keep recordings for 30 days", storages);
                Assert.Contains("Keep recordings for 14 days", storages);
                var profile = json["timeProfiles"].Single(t => (string)t["name"] == "Warehouse opening hours");
                // The design's opening-hours schedule becomes a single time profile with five
                // recurring appointments.
                Assert.Equal(5, profile["recurringAppointments"].Count());
                // The rule's name comes from a resource format filled in with the profile name, so
                // the lookup builds the same string.
                var rule = json["rules"].Single(r => (string)r["properties"]["Name"] == string.Format(Resources.SdRecordingRule, "Warehouse opening hours"))["properties"];
                // The rule refers to the time profile by id in the form TimeProfile[id].
                Assert.Equal("TimeProfile[" + (string)profile["id"] + "]", (string)rule["WithinTimeProfile.TimeProfile"]);
                // The device ids are separated by semicolons, and two of them means that both
                // paired cameras are recorded.
                Assert.Equal(2, ((string)rule["Start.StartRecording.DeviceIds"]).Split(';').Length);

                var entranceCamera = site.HardwareItem(CameraAssistantSite.EntranceId).GetChildren().Single();
                Assert.Equal("Entrance camera", site.HardwareItem(CameraAssistantSite.EntranceId).Name);
                // The location is stored as a WKT point, x before y.
                Assert.Equal("POINT (18.06324 59.33459)", entranceCamera.Properties["GisPoint"]);
                var thirtyDays = json["storages"].Single(s => (string)s["name"] == "Keep recordings for 30 days");
                // The storage is referenced as Storage[id], using the id of the storage the
                // storage service created.
                Assert.Equal("Storage[" + (string)thirtyDays["id"] + "]", entranceCamera.Properties["RecordingStorage"]);
                // The live settings go to stream 1, the recording settings to stream 2, which is then recorded.
                var entranceJson = site.Site.JsonOf(entranceCamera.FQID.ObjectId);
                // Index 0 is stream 1 and holds the live resolution; index 1 is stream 2 and holds
                // the recording resolution.
                Assert.Equal("1280x720", (string)entranceJson["streams"][0]["Resolution"]);
                Assert.Equal("1920x1080", (string)entranceJson["streams"][1]["Resolution"]);
                // Only stream 2's usage is looked up, and Single fails if it is listed more than
                // once.
                Assert.Equal("True", (string)entranceJson["streamUsages"].Single(u => (int)u["stream"] == 2)["record"]);
            }
        }

        [Fact]
        public void ADesignComesFromTheDesignServerByAccessCodeAndAnUnknownCodeIsReportedNotFound()
        {
            using (var site = new CameraAssistantSite())
            using (var server = new DesignServer(DesignsFolder, FreePort()))
            {
                server.Start();
                // The overview fetches designs from this address; clearing it in the finally lets
                // the other tests load from file content.
                Environment.SetEnvironmentVariable("TELVONEX_SITE_DESIGNER_URL", server.SettingsUrl);
                try
                {
                    var found = new SiteDesignImportWizardData { AccessCode = AccessCode };
                    var foundOverview = new ProjectOverviewViewModel();
                    foundOverview.LoadAsync(found, CancellationToken.None).Wait();
                    Assert.Equal(Step2ImportStatus.Done, foundOverview.DesignFetchStatus);
                    // The fetched design has two devices, the same two that the file test paired.
                    Assert.Equal(2, foundOverview.DesignDevices);

                    var unknown = new SiteDesignImportWizardData { AccessCode = "ZZ99-ZZ99-ZZ99" };
                    var unknownOverview = new ProjectOverviewViewModel();
                    unknownOverview.LoadAsync(unknown, CancellationToken.None).Wait();
                    Assert.Equal(Step2ImportStatus.Error, unknownOverview.DesignFetchStatus);
                    // The server's 404 for the unknown code appears in the error tooltip.
                    Assert.Contains("404", unknownOverview.DesignErrorToolTip);
                    // A failed fetch leaves SiteDesign unset, and the overview reports the load as
                    // not valid.
                    Assert.Null(unknown.SiteDesign);
                    Assert.False(unknownOverview.IsValid);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TELVONEX_SITE_DESIGNER_URL", null);
                }
            }
        }

        [Fact]
        public void EachChannelOfAMainUnitSetsItsOwnMicrophoneFromItsDesignCamera()
        {
            // A main unit with two channels; the microphone of the first is on, that of the second off.
            const string MainUnit = @",
        {
          ""kind"": ""Hardware"", ""id"": ""5c2a0e00-0000-4000-8000-000000000501"", ""name"": ""Main unit hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.15:18194/"", ""UserName"": ""root"", ""Password"": ""pass-501"", ""AuthenticationType"": ""Digest"",
                          ""Model"": ""TELVONEX F9114"", ""MacAddress"": ""AC:CC:8E:00:05:01"", ""FirmwareVersion"": ""11.8.64"", ""Architecture"": ""aarch64"", ""HardwareID"": ""7A501"" },
          ""children"": [
            { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000511"", ""name"": ""Main unit camera 1"", ""properties"": { ""Channel"": ""0"" } },
            { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000512"", ""name"": ""Main unit camera 2"", ""properties"": { ""Channel"": ""1"" } },
            { ""kind"": ""Microphone"", ""id"": ""5c2a0e00-0000-4000-8000-000000000513"", ""name"": ""Main unit microphone 1"", ""properties"": { ""Channel"": ""0"" } },
            { ""kind"": ""Microphone"", ""id"": ""5c2a0e00-0000-4000-8000-000000000514"", ""name"": ""Main unit microphone 2"", ""properties"": { ""Channel"": ""1"" }, ""enabled"": false }
          ]
        }";
            // In the site JSON, microphone 1 starts enabled and microphone 2 starts disabled, the
            // reverse of what the design asks for.
            using (var site = new CameraAssistantSite(MainUnit))
            {
                // The design's main unit: its first sensor unit has no audio, its second records audio.
                var design = JObject.Parse(File.ReadAllText(Path.Combine(DesignsFolder, AccessCode + ".asds")));
                var items = (JObject)design["settings"]["items"];
                // Each sensor unit is a separate deep copy of the design's first camera, so
                // changing the second leaves the first and the design unchanged.
                var first = (JObject)items["cameras"][0].DeepClone();
                var second = (JObject)items["cameras"][0].DeepClone();
                first["id"] = "sensor-1";
                second["id"] = "sensor-2";
                second["recording"]["audio"]["liveViewEnabled"] = true;
                second["recording"]["audio"]["recordingEnabled"] = true;
                // The new main unit lists the two sensor units as its channels, in order: no audio
                // on the first, audio on the second.
                items["mainUnits"] = new JArray(new JObject
                {
                    ["id"] = "main-unit", ["revision"] = "1", ["description"] = "Dock doors", ["name"] = "Main unit", ["quantity"] = 1,
                    ["modelName"] = "TELVONEX F9114", ["productVariantName"] = "F9114", ["modelShortName"] = "F9114", ["piaId"] = 9114,
                    ["sensorUnits"] = new JArray(first, second), ["analogCameras"] = new JArray(),
                });
                var data = new SiteDesignImportWizardData { SiteDesignerFileContent = design.ToString() };
                var overview = new ProjectOverviewViewModel();
                overview.LoadAsync(data, CancellationToken.None).Wait();
                Assert.True(overview.IsValid, overview.DesignErrorToolTip + overview.VmsErrorToolTip);
                // Only VMS devices whose short model is "f9114" are paired, each with the design
                // device named "Main unit".
                data.PairedDevices = data.VmsDevices
                    .Where(v => DevicePairingHelper.GetShortModel(v.Model) == "f9114")
                    .Select(v => new PairedDevice(v, data.SiteDesign.Settings.Items.Devices.Single(d => d.Name == "Main unit")))
                    .ToList();
                // The main unit appears as a single VMS device, so there is one pair.
                Assert.Single(data.PairedDevices);

                // Only the storage and stream services run here; the microphone changes come from
                // these two.
                var results = new List<ISiteDesignerConfigurationService>
                {
                    new SiteDesignerStorageConfigService(data.PairedDevices),
                    new SiteDesignerStreamConfigService(data.PairedDevices),
                }.Select(s => s.Run(CancellationToken.None, null)).ToList();

                Assert.Empty(Flatten(results).Where(r => r.Type != ResultType.Success).Select(r => r.Title + ": " + r.Description));
                // Channel 0's microphone is turned off because its sensor unit has no audio.
                Assert.False(site.Site.Find(new Guid("5c2a0e00-0000-4000-8000-000000000513"), Kind.Microphone).Enabled);
                // Channel 1's microphone is turned on because its sensor unit records audio.
                Assert.True(site.Site.Find(new Guid("5c2a0e00-0000-4000-8000-000000000514"), Kind.Microphone).Enabled);
            }
        }

        /// <summary>
        /// Depth first: each result comes before its children, so one result with two childless
        /// children yields three entries.
        /// </summary>
        private static IEnumerable<IResult> Flatten(IEnumerable<IResult> results)
        {
            return results.SelectMany(r => new[] { r }.Concat(Flatten(r.Children)));
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener releases the port, so the design server can bind to it.
            listener.Stop();
            return port;
        }
    }
}
