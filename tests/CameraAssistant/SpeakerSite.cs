/*
 * Builds a complete site for one test and tears it down. The constructor writes site.json into a
 * new temporary folder, loads it as a SiteFile, starts a CameraServer for each speaker hardware,
 * optionally builds an AudioManagerServer with its key pinned and its driver loaded, then starts a
 * RecordingServer with the loaded plugins. DeviceStateService and AudioTargetClientManager are
 * closed both here and in Dispose so no device or client state carries over between tests. Tests
 * find devices through the fixed Guid fields and reach the speakers' servers through Lobby and
 * Yard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Telvonex.AudioManagerProDriver;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.Stubs.Camera;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using AudioManagerServer = Telvonex.Stubs.AudioManagerServer.AudioManagerServer;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// A site for the speaker tests, laid out as the default site (management and recording server on ports of their
    /// own): two network speakers (lobby on 127.0.0.21, yard on 127.0.0.22, Basic,
    /// free ports) served by the camera stand-in, a door camera, and with audioManager an audio manager
    /// server (one site, a zone with a destination, two clips) served by its stand-in with its key pinned
    /// and its driver loaded in the recording server. The speaker client starts from the stored mode.
    /// </summary>
    internal sealed class SpeakerSite : IDisposable
    {
        /// <summary>
        /// These ids must match what Speaker builds from its id argument: "1" yields the ids ending
        /// 0101 (hardware) and 0111 (speaker), "2" those ending 0201 and 0211.
        /// </summary>
        public static readonly Guid LobbyHardwareId = new Guid("5c2a5b00-0000-4000-8000-000000000101");
        public static readonly Guid LobbySpeakerId = new Guid("5c2a5b00-0000-4000-8000-000000000111");
        public static readonly Guid YardHardwareId = new Guid("5c2a5b00-0000-4000-8000-000000000201");
        public static readonly Guid YardSpeakerId = new Guid("5c2a5b00-0000-4000-8000-000000000211");
        public static readonly Guid DoorCameraId = new Guid("5c2a5b00-0000-4000-8000-000000000311");
        public static readonly Guid AudioManagerId = new Guid("5c2a5b00-0000-4000-8000-000000000401");
        public static readonly Guid AudioManagerSpeakerId = new Guid("5c2a5b00-0000-4000-8000-000000000411");

        /// <summary>
        /// Lobby is added first and Yard second; the Lobby and Yard properties depend on that
        /// order.
        /// </summary>
        private readonly List<CameraServer> speakers = new List<CameraServer>();
        private readonly RecordingServer recorder;

        public SpeakerSite(bool audioManager = false, bool serveAudioManager = true)
        {
            // A new Guid in "N" form gives each site its own folder, so sites never share a
            // site.json.
            var folder = Path.Combine(Path.GetTempPath(), "telvonex-speakers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Lobby is given Chime and Closing plus an empty Audio.Peers, Yard only Chime; the
            // audio manager hardware is added only when audioManager is set, with an HTTPS address
            // on a free port and an audioManager block that configures its server.
            File.WriteAllText(Path.Combine(folder, "site.json"), @"{
  ""name"": ""Speaker test site"",
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""5c2a5b00-0000-4000-8000-000000000001"", ""name"": ""Management"", ""type"": ""XPCO"", ""host"": ""127.0.0.1"", ""port"": 18280,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""5c2a5b00-0000-4000-8000-000000000002"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18281,
      ""children"": [
        " + Speaker("1", "Lobby", @"""MediaClip.M0.Name"": ""Chime"", ""MediaClip.M0.Location"": ""/etc/audioclips/chime.au"", ""MediaClip.M0.Type"": ""audio"",
                     ""MediaClip.M1.Name"": ""Closing"", ""MediaClip.M1.Location"": ""/etc/audioclips/closing.au"", ""MediaClip.M1.Type"": ""audio"", ""Audio.Peers"": """"") + @",
        " + Speaker("2", "Yard", @"""MediaClip.M0.Name"": ""Chime"", ""MediaClip.M0.Location"": ""/etc/audioclips/chime.au"", ""MediaClip.M0.Type"": ""audio""") + @",
        { ""kind"": ""Hardware"", ""id"": ""5c2a5b00-0000-4000-8000-000000000301"", ""name"": ""Door camera hardware"", ""properties"": { ""Address"": ""http://127.0.0.23:18292/"" },
          ""children"": [ { ""kind"": ""Camera"", ""id"": """ + DoorCameraId + @""", ""name"": ""Door camera"", ""properties"": { ""Channel"": ""0"" } } ] }" +
        (audioManager ? @",
        { ""kind"": ""Hardware"", ""id"": """ + AudioManagerId + @""", ""name"": ""Audio manager"",
          ""properties"": { ""Address"": ""https://127.0.0.1:" + FreePort() + @"/"", ""UserName"": ""vms"", ""Password"": ""pass"", ""AuthenticationType"": ""Basic"",
                           ""Driver"": ""3ca038b4-1e4c-4b65-bba3-616ae6c55535"" },
          ""audioManager"": {
            ""userName"": ""vms"", ""password"": ""pass"",
            ""serverInfo"": { ""apiVersions"": [ ""1.0"", ""1.1"" ], ""serverVersion"": ""4.2.0"", ""siteName"": ""Main building"" },
            ""targets"": [
              { ""id"": ""site-1"", ""niceName"": ""Main building"", ""type"": ""site"", ""enabled"": true, ""children"": [ ""zone-1"" ] },
              { ""id"": ""zone-1"", ""niceName"": ""Lobby"", ""type"": ""physicalZone"", ""enabled"": true, ""children"": [ ""dest-1"" ] },
              { ""id"": ""dest-1"", ""niceName"": ""Lobby ceiling"", ""type"": ""destination"", ""enabled"": true, ""children"": [] } ],
            ""audioFiles"": [ { ""id"": ""1"", ""name"": ""Chime"" }, { ""id"": ""2"", ""name"": ""Evacuation"" } ]
          },
          ""children"": [ { ""kind"": ""Speaker"", ""id"": """ + AudioManagerSpeakerId + @""", ""name"": ""Audio manager speaker 1"", ""properties"": { ""Channel"": ""0"" } } ] }" : string.Empty) + @"
      ]
    } ]
  },
  ""users"": [ { ""name"": ""operator"" } ]
}");
            Site = SiteFile.Load(Path.Combine(folder, "site.json"));
            // Drops any device state held from an earlier site before the new servers start.
            DeviceStateService.Close();
            // Each CameraServer gets the hardware item and its raw JSON, whose "camera" block
            // holds the parameters and definitions it serves.
            speakers.Add(CameraServer.Start(Site.Find(LobbyHardwareId, Kind.Hardware), Site.JsonOf(LobbyHardwareId)));
            speakers.Add(CameraServer.Start(Site.Find(YardHardwareId, Kind.Hardware), Site.JsonOf(YardHardwareId)));
            // Stays an empty plugin set unless the audio manager's driver is loaded below.
            var plugins = new LoadedPlugins();
            if (audioManager)
            {
                var hardware = Site.Find(AudioManagerId, Kind.Hardware);
                AudioManager = new AudioManagerServer(hardware, (JObject)Site.JsonOf(AudioManagerId)["audioManager"]);
                // With serveAudioManager false the server object still exists and supplies its
                // key, but nothing listens at its address.
                if (serveAudioManager)
                {
                    AudioManager.Start();
                }
                // The key is pinned for the site and also written to the hardware's PublicKey
                // property.
                Stubs.AudioManagerServer.Program.PinPublicKey(Site, AudioManagerId, AudioManager.PublicKey);
                hardware.Properties["PublicKey"] = AudioManager.PublicKey;
                plugins = PluginLoader.Load(new[] { typeof(AudioManagerProDriverDefinition).Assembly.Location });
            }
            recorder = new RecordingServer(plugins);
            recorder.Start(false);
            // Closing the client manager makes the next use build it for this site.
            AudioTargetClientManager.Close();
        }

        public SiteFile Site { get; }

        public AudioManagerServer AudioManager { get; }

        public CameraServer Lobby => speakers[0];

        public CameraServer Yard => speakers[1];

        /// <summary>
        /// Returns the FQID of the site item with the given id, used for speakers and the camera
        /// alike.
        /// </summary>
        public FQID Fqid(Guid id) => Site.Find(id, Guid.Empty).FQID;

        public void Dispose()
        {
            // Teardown runs in reverse: client manager, recording server, audio manager (null
            // unless requested), speaker servers, and finally device state.
            AudioTargetClientManager.Close();
            recorder.Close();
            AudioManager?.Dispose();
            speakers.ForEach(s => s.Dispose());
            DeviceStateService.Close();
        }

        /// <summary>
        /// Builds one speaker hardware entry whose ids, host address and serial number all come
        /// from id. Output gain starts at 0, and its definition lists seven levels from mute to 0
        /// that group volumes are matched against; parameters are spliced in after the shared ones.
        /// </summary>
        private static string Speaker(string id, string name, string parameters)
        {
            return @"{
          ""kind"": ""Hardware"", ""id"": ""5c2a5b00-0000-4000-8000-000000000" + id + @"01"", ""name"": """ + name + @" speaker hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.2" + id + ":" + FreePort() + @"/"", ""UserName"": ""root"", ""Password"": ""pass-" + id + @""", ""AuthenticationType"": ""Basic"",
                           ""Model"": ""TELVONEX C1310"", ""SerialNumber"": ""ACCC8E00" + id + @"001"" },
          ""camera"": { ""parameters"": { ""AudioSource.A0.OutputGain"": ""0"", ""MediaClip.MaxGroups"": ""10"", " + parameters + @" },
                      ""parameterDefinitions"": { ""AudioSource.A0.OutputGain"": [ ""mute"", ""-30"", ""-24"", ""-18"", ""-12"", ""-6"", ""0"" ] } },
          ""children"": [ { ""kind"": ""Speaker"", ""id"": ""5c2a5b00-0000-4000-8000-000000000" + id + @"11"", ""name"": """ + name + @" speaker"", ""properties"": { ""Channel"": ""0"" } } ]
        }";
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused loopback port, which is read back and
            // released for a server to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
