/*
 * Writes a fixed two-camera site to a temporary folder and loads it. It then starts servers for
 * both cameras, a recording server and an application-store server, and Dispose shuts them all
 * down. The store's address reaches the code under test through an environment variable set once
 * in the static constructor, and the store server listens on that same address. The folder is
 * exposed to tests and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.Stubs.AppStore;
using Telvonex.Stubs.Camera;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// A site for the device assistant, operator controls and metadata tests: Lobby (127.0.0.21:18196,
    /// Digest) with two applications, a disabled on-screen-control group "wiper", two metadata
    /// producers and a metadata device; Dock (127.0.0.22:18197, Basic) with none of these; the camera
    /// group "Cameras" holds Lobby and the sub-group "Outdoor" that holds Dock. Both
    /// cameras and the recording server that carries the driver commands run; the application
    /// store stand-in serves its shipped data on the port the setting names.
    /// </summary>
    internal sealed class DeviceAssistantSite : IDisposable
    {
        /// <summary>
        /// These ids match the hardware, camera and metadata objects in the site text below, so
        /// changing one without the other breaks the lookups.
        /// </summary>
        public static readonly Guid LobbyId = new Guid("5c2a0e00-0000-4000-8000-000000000501");
        public static readonly Guid LobbyCameraId = new Guid("5c2a0e00-0000-4000-8000-000000000511");
        public static readonly Guid LobbyMetadataId = new Guid("5c2a0e00-0000-4000-8000-000000000521");
        public static readonly Guid DockId = new Guid("5c2a0e00-0000-4000-8000-000000000601");
        public static readonly Guid DockCameraId = new Guid("5c2a0e00-0000-4000-8000-000000000611");
        /// <summary>
        /// The same URL goes into the environment for the code under test and is used to start the
        /// store server, so both sides agree on the port.
        /// </summary>
        public const string StoreUrl = "http://127.0.0.1:18198/";

        /// <summary>
        /// Group members are named by camera ids (the ones ending 511 and 611), not hardware ids.
        /// Only Lobby has a camera section with applications, controls and metadata producers, and
        /// Dock has none.
        /// </summary>
        private static readonly string SiteText = @"{
  ""name"": ""Device assistant test site"",
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""5c2a0e00-0000-4000-8000-000000000001"", ""name"": ""Management"", ""type"": ""XPCO"", ""host"": ""127.0.0.1"", ""port"": 18180,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""5c2a0e00-0000-4000-8000-000000000002"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18181,
      ""children"": [
        {
          ""kind"": ""Hardware"", ""id"": ""5c2a0e00-0000-4000-8000-000000000501"", ""name"": ""Lobby"",
          ""properties"": { ""Address"": ""http://127.0.0.21:18196/"", ""UserName"": ""root"", ""Password"": ""pass-501"", ""AuthenticationType"": ""Digest"",
                          ""Model"": ""TELVONEX P1455"", ""MacAddress"": ""AC:CC:8E:00:05:01"", ""FirmwareVersion"": ""11.8.64"", ""Architecture"": ""aarch64"", ""HardwareID"": ""7A101"" },
          ""camera"": {
            ""applications"": [
              { ""Name"": ""fflprapp"", ""NiceName"": ""Licence plate reader"", ""Vendor"": ""Telvonex"", ""Version"": ""2.4.1"", ""ApplicationID"": ""415"", ""Status"": ""Running"", ""License"": ""Valid"" },
              { ""Name"": ""objectanalytics"", ""NiceName"": ""Object analytics"", ""Vendor"": ""Telvonex"", ""Version"": ""1.3.0"", ""ApplicationID"": ""417"", ""Status"": ""Stopped"", ""License"": ""None"" } ],
            ""onScreenControls"": { ""en-us"": { ""name"": ""root"", ""niceName"": ""root"", ""status"": ""enabled"", ""features"": [], ""featureGroups"": [
              { ""name"": ""wiper"", ""niceName"": ""Wiper"", ""status"": ""disabled"", ""featureGroups"": [], ""features"": [
                { ""name"": ""wipe"", ""niceName"": ""Wipe"", ""info"": ""runs the wiper"", ""requestType"": ""GET"", ""requestURL"": ""telvonex-cgi/io/virtualinput.cgi?action=2:/"", ""response"": false, ""parameters"": [] } ] } ] } },
            ""metadataProducers"": [
              { ""name"": ""VideoMotionTracker"", ""videochannels"": [ { ""channel"": 1, ""enabled"": true } ], ""sampleFrame"": [ ""Shape"", ""Class"", ""Speed"" ] },
              { ""name"": ""AnalyticsObjectDescription"", ""videochannels"": [ { ""channel"": 1, ""enabled"": false } ], ""sampleFrame"": [ ""Shape"", ""Class"", ""VehicleInfo"", ""Color"" ] } ]
          },
          ""children"": [
            { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000511"", ""name"": ""Lobby camera"", ""properties"": { ""Channel"": ""0"" } },
            { ""kind"": ""Metadata"", ""id"": ""5c2a0e00-0000-4000-8000-000000000521"", ""name"": ""Lobby metadata"", ""properties"": { ""Channel"": ""0"", ""AnalyticsData"": ""No"", ""EventData"": ""Yes"" } } ]
        },
        {
          ""kind"": ""Hardware"", ""id"": ""5c2a0e00-0000-4000-8000-000000000601"", ""name"": ""Dock"",
          ""properties"": { ""Address"": ""http://127.0.0.22:18197/"", ""UserName"": ""root"", ""Password"": ""pass-601"", ""AuthenticationType"": ""Basic"",
                          ""Model"": ""TELVONEX M3245"", ""MacAddress"": ""AC:CC:8E:00:06:01"", ""FirmwareVersion"": ""10.12.199"", ""Architecture"": ""armv7hf"", ""HardwareID"": ""7A201"" },
          ""children"": [ { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000611"", ""name"": ""Dock camera"", ""properties"": { ""Channel"": ""0"" } } ]
        }
      ]
    } ]
  },
  ""deviceGroups"": [
    { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000701"", ""name"": ""Cameras"", ""devices"": [ ""5c2a0e00-0000-4000-8000-000000000511"" ],
      ""groups"": [ { ""id"": ""5c2a0e00-0000-4000-8000-000000000702"", ""name"": ""Outdoor"", ""devices"": [ ""5c2a0e00-0000-4000-8000-000000000611"" ] } ] } ]
}";

        private readonly List<CameraServer> servers = new List<CameraServer>();
        private readonly RecordingServer recorder;
        private readonly StoreServer store;

        /// <summary>
        /// Runs once, before the type is first used, so the variable is set before any site is
        /// built; nothing here clears it afterwards.
        /// </summary>
        static DeviceAssistantSite()
        {
            Environment.SetEnvironmentVariable("TELVONEX_APP_STORE_URL", StoreUrl);
        }

        public DeviceAssistantSite()
        {
            Folder = Path.Combine(Path.GetTempPath(), "telvonex-device-assistant-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "site.json"), SiteText);
            Site = SiteFile.Load(Path.Combine(Folder, "site.json"));
            // Closed here, before the cameras start, and again in Dispose, so device state is
            // closed at both ends of each site.
            DeviceStateService.Close();
            foreach (var id in new[] { LobbyId, DockId })
            {
                servers.Add(CameraServer.Start(Site.Find(id, Kind.Hardware), Site.JsonOf(id)));
            }
            recorder = new RecordingServer(new LoadedPlugins());
            recorder.Start(false);
            // The store's data file is read from an appstore folder beside the test binaries.
            store = StoreServer.Start(StoreUrl, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appstore", "store.json"));
        }

        public SiteFile Site { get; }

        /// <summary>A folder of this site's own, removed with it.</summary>
        public string Folder { get; }

        /// <summary>
        /// Matches a running server by the hardware item's name; both Lobby and Dock are started,
        /// so either hardware id finds one.
        /// </summary>
        public CameraServer Camera(Guid id) => servers.Single(s => s.Name == Site.Find(id, Kind.Hardware).Name);

        /// <summary>
        /// Looks the item up through Configuration.Instance, not the site file, and expects a
        /// camera id such as LobbyCameraId rather than a hardware id.
        /// </summary>
        public FQID CameraFqid(Guid id) => Configuration.Instance.GetItem(id, Kind.Camera).FQID;

        /// <summary>
        /// All servers are shut down and device state is closed before the folder is removed.
        /// </summary>
        public void Dispose()
        {
            store.Dispose();
            recorder.Close();
            servers.ForEach(s => s.Dispose());
            DeviceStateService.Close();
            try
            {
                // An IOException from the delete is swallowed so Dispose still returns; other
                // exception types still propagate.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
