/*
 * Writes and loads the one site shared by the event-server tests. Load creates a unique temp
 * folder and the site file only on its first call, under a lock. Every call loads that file into
 * SiteFile again, so a test can make this site current after another site was loaded. The site has
 * one recorder with three hardware entries: a camera with parameters, on-screen controls, radar,
 * PTZ and siren profiles; a speaker with two audio media clips; and a camera at an address nothing
 * serves. The ids and hardware names declared here repeat values in the JSON and must be kept in
 * step with it.
 */
using System;
using System.IO;
using VideoOS.Platform;

namespace Telvonex.Tests.EventServer
{
    /// <summary>
    /// The site of the event-server tests: a camera whose stand-in offers the action functions, a speaker with two
    /// media clips and a camera whose address answers nothing.
    /// </summary>
    internal static class EventServerSite
    {
        /// <summary>
        /// These match the child item ids in the JSON below.
        /// </summary>
        public static readonly Guid CameraId = new Guid("7b0f3e00-0000-4000-8000-000000000021");
        public static readonly Guid SpeakerId = new Guid("7b0f3e00-0000-4000-8000-000000000031");
        public static readonly Guid OfflineCameraId = new Guid("7b0f3e00-0000-4000-8000-000000000041");
        /// <summary>
        /// These match the hardware names in the JSON; the fixture uses them to choose which device
        /// servers to start.
        /// </summary>
        public const string CameraHardware = "Action camera hardware";
        public const string SpeakerHardware = "Action speaker hardware";

        /// <summary>
        /// Makes the one-time creation of the folder and file happen once even when several callers
        /// arrive together.
        /// </summary>
        private static readonly object LoadLock = new object();
        /// <summary>
        /// Null until the first Load, then kept for the rest of the process; nothing here deletes
        /// it.
        /// </summary>
        private static string folder;

        public static string Folder => folder;

        /// <summary>
        /// Valid only after Load: with folder still null, Path.Combine throws
        /// ArgumentNullException.
        /// </summary>
        public static string FilePath => Path.Combine(folder, "site.json");

        public static void Load()
        {
            lock (LoadLock)
            {
                if (folder == null)
                {
                    folder = Path.Combine(Path.GetTempPath(), "telvonex-eventserver-site-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    // A plain verbatim string, so braces are single and quotes doubled. The
                    // speaker's media clips M0 Chime and M1 Evacuate are the indexes the tests
                    // expect in "mediaclip play".
                    File.WriteAllText(FilePath, @"{
  ""name"": ""Event server test site"",
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""7b0f3e00-0000-4000-8000-000000000000"", ""name"": ""Management"", ""host"": ""127.0.0.1"", ""port"": 18180,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""7b0f3e00-0000-4000-8000-000000000010"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18181,
      ""children"": [
        { ""kind"": ""Hardware"", ""id"": ""7b0f3e00-0000-4000-8000-000000000020"", ""name"": ""Action camera hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.1:18190/"", ""UserName"": ""root"", ""Password"": ""pass-20"", ""AuthenticationType"": ""Basic"", ""FirmwareVersion"": ""11.8.64"" },
          ""camera"": {
            ""parameters"": { ""Image.I0.Text.TextEnabled"": ""no"", ""Properties.API.HTTP.Version"": ""3"", ""Properties.ClearView.ClearView"": ""yes"" },
            ""onScreenControls"": { ""en-us"": { ""name"": ""overlay"", ""niceName"": ""Overlay"", ""status"": ""enabled"", ""featureGroups"": [],
              ""features"": [ { ""name"": ""textOn"", ""niceName"": ""Text on"", ""requestType"": ""GET"", ""response"": false, ""parameters"": [],
                              ""requestURL"": ""/telvonex-cgi/param.cgi?action=update&Image.I0.Text.TextEnabled=yes"" } ] } },
            ""radar"": { ""enabled"": false },
            ""doorStation"": true,
            ""ptz"": [ ""autofocus=on|off"" ],
            ""sirenProfiles"": [ { ""name"": ""Intruder"", ""description"": ""Siren and strobe"" } ]
          },
          ""children"": [ { ""kind"": ""Camera"", ""id"": ""7b0f3e00-0000-4000-8000-000000000021"", ""name"": ""Action camera"", ""properties"": { ""Channel"": ""0"" } } ] },
        { ""kind"": ""Hardware"", ""id"": ""7b0f3e00-0000-4000-8000-000000000030"", ""name"": ""Action speaker hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.1:18191/"", ""UserName"": ""root"", ""Password"": ""pass-30"", ""AuthenticationType"": ""Digest"" },
          ""camera"": { ""parameters"": { ""MediaClip.M0.Location"": ""/etc/audioclips/chime.au"", ""MediaClip.M0.Name"": ""Chime"", ""MediaClip.M0.Type"": ""audio"",
                                          ""MediaClip.M1.Location"": ""/etc/audioclips/evacuate.au"", ""MediaClip.M1.Name"": ""Evacuate"", ""MediaClip.M1.Type"": ""audio"" } },
          ""children"": [ { ""kind"": ""Speaker"", ""id"": ""7b0f3e00-0000-4000-8000-000000000031"", ""name"": ""Action speaker"", ""properties"": { ""Channel"": ""0"" } } ] },
        { ""kind"": ""Hardware"", ""id"": ""7b0f3e00-0000-4000-8000-000000000040"", ""name"": ""Offline camera hardware"",
          ""properties"": { ""Address"": ""http://127.0.0.1:18199/"", ""UserName"": ""root"", ""Password"": ""pass-40"" },
          ""children"": [ { ""kind"": ""Camera"", ""id"": ""7b0f3e00-0000-4000-8000-000000000041"", ""name"": ""Offline camera"", ""properties"": { ""Channel"": ""0"" } } ] }
      ]
    } ]
  },
  ""users"": [ { ""id"": ""7b0f3e00-0000-4000-8000-000000000050"", ""name"": ""operator"", ""sid"": ""S-1-5-21-7001"", ""password"": ""operator-pass"", ""basic"": true } ]
}");
                }

                // Runs on every call, not only the first, so it can restore this site after
                // another one was loaded.
                SiteFile.Load(FilePath);
            }
        }
    }
}
