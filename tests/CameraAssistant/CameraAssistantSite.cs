/*
 * Writes a site file to its own temporary folder from JSON text and loads it. It then starts one
 * camera server for each hardware id asked for, plus one recording server. Each hardware entry is
 * generated from a three-digit id, from which its GUIDs, address, password, MAC and hardware id
 * are all derived. Camera finds a started server by its hardware item's name. Dispose closes the
 * recording server before the camera servers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.Stubs.Camera;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// A site for the plug-in's tests: a recording server with three cameras of the maker (entrance
    /// on 127.0.0.11:18190 with two applications, yard on 127.0.0.12:18191 and gate on 127.0.0.13:18192) and one of another
    /// maker. Each test loads it afresh and starts the camera stand-ins it names, with the recording
    /// server that carries the driver commands.
    /// </summary>
    internal sealed class CameraAssistantSite : IDisposable
    {
        public static readonly Guid EntranceId = new Guid("5c2a0e00-0000-4000-8000-000000000101");
        public static readonly Guid YardId = new Guid("5c2a0e00-0000-4000-8000-000000000201");
        public static readonly Guid GateId = new Guid("5c2a0e00-0000-4000-8000-000000000301");

        /// <summary>
        /// moreHardware is spliced in after the last generated hardware object inside the
        /// recorder's children array, so each added object must begin with a comma.
        /// </summary>
        private static string SiteText(string moreHardware) => @"{
  ""name"": ""Camera assistant test site"",
  ""options"": { ""CompanyNameFolder"": ""Telvonex"" },
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""5c2a0e00-0000-4000-8000-000000000001"", ""name"": ""Management"", ""type"": ""XPCO"", ""host"": ""127.0.0.1"", ""port"": 18180,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""5c2a0e00-0000-4000-8000-000000000002"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18181,
      ""children"": [
        " + Hardware("101", "Entrance", 18190, "TELVONEX P1455", "Digest", "11.8.64", "aarch64", @",
          ""camera"": { ""applications"": [
            { ""Name"": ""fflprapp"", ""NiceName"": ""Licence plate reader"", ""Vendor"": ""Telvonex"", ""Version"": ""2.4.1"", ""ApplicationID"": ""415"", ""Status"": ""Running"", ""License"": ""Valid"" },
            { ""Name"": ""objectanalytics"", ""NiceName"": ""Object analytics"", ""Vendor"": ""Telvonex"", ""Version"": ""1.3.0"", ""ApplicationID"": ""417"", ""Status"": ""Stopped"", ""License"": ""None"" } ] }") + @",
        " + Hardware("201", "Yard", 18191, "TELVONEX M3245", "Basic", "10.12.199", "armv7hf", string.Empty) + @",
        " + Hardware("301", "Gate", 18192, "TELVONEX Q1615", "Digest", "11.2.0", "aarch64", string.Empty) + @",
        " + Hardware("401", "Other maker", 18193, "Brand X 100", "Basic", "1.0", "x86", string.Empty) + moreHardware + @"
      ]
    } ]
  }
}";

        private readonly List<CameraServer> servers = new List<CameraServer>();
        private readonly RecordingServer recorder;

        /// <summary>Loads the site and starts the camera stand-ins of the hardware ids given.</summary>
        public CameraAssistantSite(params Guid[] online) : this(string.Empty, online)
        {
        }

        /// <summary>The site with more hardware on its recorder (site-file objects, each after a comma).</summary>
        public CameraAssistantSite(string moreHardware, params Guid[] online)
        {
            // A new GUID per site, in its 32-digit form without hyphens, keeps each test's site
            // file apart from the others.
            var folder = Path.Combine(Path.GetTempPath(), "telvonex-camera-assistant-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "site.json"), SiteText(moreHardware));
            Site = SiteFile.Load(Path.Combine(folder, "site.json"));
            // Device state is closed here, before the camera servers start, and again in Dispose.
            DeviceStateService.Close();
            foreach (var id in online)
            {
                servers.Add(CameraServer.Start(Site.Find(id, Kind.Hardware), Site.JsonOf(id)));
            }
            recorder = new RecordingServer(new LoadedPlugins());
            recorder.Start(false);
        }

        public SiteFile Site { get; }

        public Item HardwareItem(Guid id) => Site.Find(id, Kind.Hardware);

        /// <summary>
        /// Matches on name, so each started server must carry its hardware item's name; an id that
        /// was not passed in as online matches nothing, and Single throws.
        /// </summary>
        public CameraServer Camera(Guid id) => servers.Single(s => s.Name == HardwareItem(id).Name);

        public void Dispose()
        {
            recorder.Close();
            servers.ForEach(s => s.Dispose());
            DeviceStateService.Close();
        }

        /// <summary>
        /// The id must be three digits, because the GUIDs append it to nine zeros to fill the
        /// twelve-digit last group and id[0] gives the last octet of the loopback address. A
        /// non-empty extra is placed right after the properties object, so it must start with a
        /// comma.
        /// </summary>
        private static string Hardware(string id, string name, int port, string model, string authentication, string firmware, string architecture, string extra)
        {
            var mac = "AC:CC:8E:00:0" + id[0] + ":" + id.Substring(1);
            return @"{
          ""kind"": ""Hardware"", ""id"": ""5c2a0e00-0000-4000-8000-000000000" + id + @""", ""name"": """ + name + @" hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.1" + id[0] + ":" + port + @"/"", ""UserName"": ""root"", ""Password"": ""pass-" + id + @""", ""AuthenticationType"": """ + authentication + @""",
                          ""Model"": """ + model + @""", ""MacAddress"": """ + mac + @""", ""FirmwareVersion"": """ + firmware + @""", ""Architecture"": """ + architecture + @""", ""HardwareID"": ""7A" + id + @""" }" + extra + @",
          ""children"": [ { ""kind"": ""Camera"", ""id"": ""5c2a0e00-0000-4000-8000-000000000" + (int.Parse(id) + 10) + @""", ""name"": """ + name + @" camera"", ""properties"": { ""Channel"": ""0"" } } ]
        }";
        }
    }
}
