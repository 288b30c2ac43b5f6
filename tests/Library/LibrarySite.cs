using System;
using System.IO;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// A small site for the library's tests: a management server and a recording server with one
    /// camera and its metadata device. Tests that load it share one collection, as the site is the
    /// process's.
    /// </summary>
    internal static class LibrarySite
    {
        public const string Collection = "VideoOS site";

        public static readonly Guid CameraId = new Guid("7b0f3b52-8a6c-4e5e-9d3f-1c2a3b4c5d01");
        public static readonly Guid MetadataId = new Guid("7b0f3b52-8a6c-4e5e-9d3f-1c2a3b4c5d02");

        private static readonly object LoadLock = new object();
        private static string folder;

        /// <summary>The folder of the site file; recordings go to its "metadata" folder.</summary>
        public static string Folder => folder;

        public static void Load()
        {
            lock (LoadLock)
            {
                if (folder == null)
                {
                    folder = Path.Combine(Path.GetTempPath(), "telvonex-library-site-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Path.Combine(folder, "metadata"));
                    File.WriteAllText(Path.Combine(folder, "site.json"), $@"{{
  ""name"": ""Library test site"",
  ""managementServer"": {{
    ""kind"": ""Server"", ""id"": ""7b0f3b52-8a6c-4e5e-9d3f-1c2a3b4c5d00"", ""name"": ""Management"", ""host"": ""127.0.0.1"", ""port"": 80,
    ""children"": [ {{
      ""kind"": ""Server"", ""id"": ""7b0f3b52-8a6c-4e5e-9d3f-1c2a3b4c5d10"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 7563,
      ""children"": [ {{
        ""kind"": ""Hardware"", ""id"": ""7b0f3b52-8a6c-4e5e-9d3f-1c2a3b4c5d20"", ""name"": ""Camera hardware"",
        ""children"": [
          {{ ""kind"": ""Camera"", ""id"": ""{CameraId}"", ""name"": ""Gate camera"", ""related"": [ ""{MetadataId}"" ] }},
          {{ ""kind"": ""Metadata"", ""id"": ""{MetadataId}"", ""name"": ""Gate metadata"", ""related"": [ ""{CameraId}"" ] }}
        ]
      }} ]
    }} ]
  }},
  ""users"": [ {{ ""name"": ""operator"" }} ]
}}");
                }

                SiteFile.Load(Path.Combine(folder, "site.json"));
            }
        }
    }

    [CollectionDefinition(LibrarySite.Collection)]
    public class LibrarySiteCollection
    {
    }
}
