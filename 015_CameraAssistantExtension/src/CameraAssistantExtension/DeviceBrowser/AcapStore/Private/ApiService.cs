/*
 * Fetches application releases, release notes and binaries over HTTP from a store whose base
 * address comes from an environment variable or a local default. GetLatestAcapReleasesAsync
 * deserializes the store's application list. For each application it keeps the firmware-compatible
 * package with the highest parsable version and turns it into an AcapRelease. The download methods
 * address a release by its id. All requests go through one shared HttpClient and ThrowOnError, so
 * a non-success status surfaces as an HttpRequestException that names the kind of request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore.Private
{
    /// <summary>
    /// Client of the application store. The store lists, for a hardware id, the applications with
    /// their downloadable packages (version, checksum, firmware range, products); this client keeps
    /// the newest package each application has for the device's firmware, and fetches release
    /// notes and binaries by release id. The store's address comes from the setting
    /// TELVONEX_APP_STORE_URL.
    /// </summary>
    [Localizable(false)]
    internal class ApiService : IApiService
    {
        /// <summary>
        /// One client is shared by all instances; its 30-second timeout applies to each request.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Uri baseUri;

        public ApiService()
            : this(Environment.GetEnvironmentVariable("TELVONEX_APP_STORE_URL") ?? "http://127.0.0.1:18095/")
        {
        }

        public ApiService(string baseUrl)
        {
            // A trailing slash is added because relative URIs resolve against the last segment:
            // with a base ending in "/store", a relative "api/acaps" would replace "store", while
            // a base ending in "/store/" keeps it.
            baseUri = new Uri(baseUrl.EndsWith("/", StringComparison.Ordinal) ? baseUrl : baseUrl + "/");
        }

        public async Task<List<AcapRelease>> GetLatestAcapReleasesAsync(HardwareInfo hardware)
        {
            string json = await GetStringAsync(ApiKind.LatestReleases, "api/acaps?hardwareId=" + Uri.EscapeDataString(hardware.HardwareId));
            // VersionConverter reads Version-typed members from their string form; a JSON body of
            // null yields an empty list instead of null.
            var acaps = JsonConvert.DeserializeObject<List<Acap>>(json, new VersionConverter()) ?? new List<Acap>();

            var releases = new List<AcapRelease>();
            // A package with no firmware range counts as fitting any firmware; versions compare
            // numerically after the stage suffix is dropped, so "2.10.0" ranks above "2.9.1".
            foreach (var acap in acaps)
            {
                // The newest package whose firmware range takes the device's firmware.
                var newest = acap.Downloadables?
                    .Where(d => d.Firmware == null || d.Firmware.IsCompatible(hardware.Firmware))
                    .Select(d => new { Downloadable = d, Version = ParseVersion(d.AcapVersion?.Version) })
                    .Where(d => d.Version != null)
                    .OrderByDescending(d => d.Version)
                    .FirstOrDefault();
                // Applications with no package for this firmware, or none with a parsable version,
                // are left out of the result.
                if (newest != null)
                {
                    releases.Add(CreateRelease(acap, newest.Downloadable));
                }
            }
            return releases;
        }

        public Task<string> DownloadRelNotesAsync(AcapRelease acapRelease)
        {
            return GetStringAsync(ApiKind.RelNotes, "api/releases/" + acapRelease.ReleaseId + "/relnotes");
        }

        public async Task<byte[]> DownloadBinaryAsync(AcapRelease acapRelease)
        {
            // A failed status throws before any body is read; the response is disposed once the
            // bytes are read.
            using (var response = await httpClient.GetAsync(new Uri(baseUri, "api/releases/" + acapRelease.ReleaseId + "/binary")))
            {
                ThrowOnError(ApiKind.Binary, response);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private async Task<string> GetStringAsync(ApiKind kind, string relativeUrl)
        {
            using (var response = await httpClient.GetAsync(new Uri(baseUri, relativeUrl)))
            {
                ThrowOnError(kind, response);
                return await response.Content.ReadAsStringAsync();
            }
        }

        private static void ThrowOnError(ApiKind kind, HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(GetDescription(kind) + " request failed: " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Uses the enum member's Description attribute as the label in error messages, and falls
        /// back to the member name when the attribute is absent.
        /// </summary>
        private static string GetDescription(ApiKind kind)
        {
            var field = typeof(ApiKind).GetField(kind.ToString());
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? kind.ToString();
        }

        /// <summary>
        /// "2.5.0-beta" is split into major 2, minor 5, patch 0 and stage "beta".
        /// </summary>
        private static AcapRelease CreateRelease(Acap acap, AcapDownloadable downloadable)
        {
            // The version is non-null here because ParseVersion returned null for a null version,
            // and such packages were filtered out. "2.5.0" has no dash, so the stage is null;
            // "3.1" leaves VersionPatch null through ElementAtOrDefault.
            string version = downloadable.AcapVersion.Version;
            int dash = version.IndexOf('-');
            string stage = dash < 0 ? null : version.Substring(dash + 1);
            string[] parts = (dash < 0 ? version : version.Substring(0, dash)).Split('.');
            // IsLatest is set because only the newest compatible package of each application
            // reaches this method.
            return new AcapRelease
            {
                AcapId = acap.Id,
                AcapName = acap.Name,
                Hash = downloadable.Hash,
                ReleaseId = downloadable.Id,
                IsLatest = true,
                VersionMajor = parts.ElementAtOrDefault(0),
                VersionMinor = parts.ElementAtOrDefault(1),
                VersionPatch = parts.ElementAtOrDefault(2),
                VersionStage = stage
            };
        }

        private static Version ParseVersion(string version)
        {
            // Everything from the first dash on is dropped before parsing: "2.5.0-beta" parses as
            // 2.5.0. Null, "", "2.x" and a single number such as "2" give null, since Version
            // needs at least two numeric parts.
            return Version.TryParse(version?.Split('-')[0], out Version parsed) ? parsed : null;
        }
    }
}
