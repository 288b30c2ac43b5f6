/*
 * Builds a self-contained site for driver tests and the servers that run it. The site file has one
 * recorder, one hardware at a free loopback HTTPS port, and two speakers. The constructor then
 * loads that file, makes the test audio manager server from the hardware's audioManager section,
 * pins a public key for it, and starts a recording server with the driver assembly loaded. The
 * order is needed: the server is built from the loaded site, and the key is pinned before the
 * recorder starts. Command sends driver commands addressed to the first speaker and decodes their
 * JSON answers; Dispose tears the parts down in the reverse of construction.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Telvonex.AudioManagerProDriver;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using Server = Telvonex.Stubs.AudioManagerServer.AudioManagerServer;

namespace Telvonex.Tests.Driver
{
    /// <summary>
    /// A site of its own with one audio manager hardware (Basic, a free port) and its speakers, the
    /// audio manager stand-in serving it with the key pinned (or another key), and the host's
    /// Recording Server part with the driver loaded as the host loads it.
    /// </summary>
    internal sealed class AudioManagerRig : IDisposable
    {
        /// <summary>
        /// A fixed id, so the site JSON, the server lookup and the Pro audio setup in the target
        /// tests all name the same hardware.
        /// </summary>
        public static readonly Guid HardwareId = new Guid("7b0f3c00-0000-4000-8000-000000000001");

        /// <summary>
        /// Each rig writes into its own uniquely named temp folder, so two rigs never share a site
        /// file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "telvonex-driver-site-" + Guid.NewGuid().ToString("N"));

        public AudioManagerRig(string password = "pass", bool serve = true, string pinnedKey = null)
        {
            // Binding port 0 lets the OS choose a free port. The probe is stopped at once so the
            // server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(folder);
            // In this interpolated verbatim string, doubled braces and doubled quotes are literal
            // JSON; only HardwareId, port and password are inserted. The audioManager section
            // always expects "pass", so any other constructor password gives the driver wrong
            // credentials.
            File.WriteAllText(Path.Combine(folder, "site.json"), $@"{{
  ""name"": ""Driver test site"",
  ""managementServer"": {{
    ""kind"": ""Server"", ""id"": ""7b0f3c00-0000-4000-8000-000000000100"", ""name"": ""Management"", ""host"": ""127.0.0.1"", ""port"": 80,
    ""children"": [ {{
      ""kind"": ""Server"", ""id"": ""7b0f3c00-0000-4000-8000-000000000101"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 7563,
      ""children"": [ {{
        ""kind"": ""Hardware"", ""id"": ""{HardwareId}"", ""name"": ""Audio manager"",
        ""properties"": {{ ""Address"": ""https://127.0.0.1:{port}/"", ""UserName"": ""vms"", ""Password"": ""{password}"", ""AuthenticationType"": ""Basic"",
                         ""Driver"": ""3ca038b4-1e4c-4b65-bba3-616ae6c55535"" }},
        ""audioManager"": {{
          ""userName"": ""vms"", ""password"": ""pass"",
          ""serverInfo"": {{ ""apiVersions"": [ ""1.1"" ], ""serverVersion"": ""4.2.0"", ""siteName"": ""Test building"" }},
          ""targets"": [ {{ ""id"": ""zone-1"", ""niceName"": ""Lobby"", ""type"": ""zone"", ""enabled"": true }} ],
          ""audioFiles"": [ {{ ""id"": ""2"", ""name"": ""Evacuation"" }} ]
        }},
        ""children"": [
          {{ ""kind"": ""Speaker"", ""id"": ""7b0f3c00-0000-4000-8000-000000000011"", ""name"": ""Speaker 1"", ""properties"": {{ ""Channel"": ""0"" }} }},
          {{ ""kind"": ""Speaker"", ""id"": ""7b0f3c00-0000-4000-8000-000000000012"", ""name"": ""Speaker 2"", ""properties"": {{ ""Channel"": ""1"" }} }}
        ]
      }} ]
    }} ]
  }},
  ""users"": [ {{ ""name"": ""operator"" }} ]
}}");
            // SiteFile.Load returns the parsed site, which the server needs for both the hardware
            // item and its raw JSON section.
            var site = SiteFile.Load(Path.Combine(folder, "site.json"));
            // The server is made (and its certificate) even when it does not serve, for its key.
            Server = new Server(site.Find(HardwareId, Kind.Hardware), (Newtonsoft.Json.Linq.JObject)site.JsonOf(HardwareId)["audioManager"]);
            if (serve)
            {
                Server.Start();
            }
            // With no pinnedKey the server's own key is pinned. Any other value pins a key
            // different from the one the server presents.
            Stubs.AudioManagerServer.Program.PinPublicKey(site, HardwareId, pinnedKey ?? Server.PublicKey);

            // The recorder loads only the driver's assembly and is started after the key is
            // pinned.
            Recorder = new RecordingServer(PluginLoader.Load(new[] { typeof(AudioManagerProDriverDefinition).Assembly.Location }));
            Recorder.Start(false);
        }

        public Server Server { get; }

        public RecordingServer Recorder { get; }

        /// <summary>
        /// Looked up again from SiteFile.Current on every access.
        /// </summary>
        public Item Hardware => SiteFile.Current.Find(HardwareId, Kind.Hardware);

        /// <summary>
        /// Matches the Channel property as text. Single throws unless exactly one speaker has that
        /// channel; this site has channels 0 and 1.
        /// </summary>
        public Item Speaker(int channel) => Hardware.GetChildren().Single(s => s.Properties["Channel"] == channel.ToString());

        /// <summary>A driver command through the VMS messaging, as the plug-ins send it, addressed to the first speaker.</summary>
        public T Command<T>(string verb, string endpoint, object request = null)
        {
            // Commands are always addressed to the speaker on channel 0. Each call blocks on
            // Result until the answer arrives.
            var sender = new DriverCommandSender(Speaker(0).FQID);
            // A GET sends no body. A POST sends the serialized request, which is the JSON text
            // null when no request is given.
            var answer = verb == "GET"
                ? sender.SendGetCommandAsync(endpoint, null).Result
                : sender.SendPostCommandAsync(endpoint, JsonConvert.SerializeObject(request)).Result;
            return JsonConvert.DeserializeObject<T>(answer);
        }

        public void Dispose()
        {
            // Reverse of construction: the recorder and its driver first, then the server, then
            // the site folder.
            Recorder.Close();
            Server.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
