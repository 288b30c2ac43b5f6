using System.Linq;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Security.Cryptography;
  using System.Text;
  using System.Threading.Tasks;
  using System.Xml.Serialization;

  using Private;

  internal class AcapUpdateHandler : IAcapUpdateHandler
  {
    private IApiService apiService;

    private Dictionary<HardwareInfo, List<AcapRelease>> acapReleases = new Dictionary<HardwareInfo, List<AcapRelease>>();
    private string filePath;
    private UpdateSettings settings = new UpdateSettings();
    private XmlSerializer serializer = new XmlSerializer(typeof(UpdateSettings));

    [System.ComponentModel.Localizable(false)]
    public AcapUpdateHandler(string cachePath)
    {
      // filePath must be set before LoadForgottenVersions runs, because loading reads from it.
      filePath = Path.Combine(cachePath, "DeviceBrowserUpdateSettings.xml");
      apiService = new ApiService();
      LoadForgottenVersions();
    }

    /// <summary>
    /// Gets the ACAP release for a given ACAP.
    /// </summary>
    /// <param name="acapInstallState">The owner device.</param>
    /// <returns>An awaitable Task.</returns>
    public async Task UpdateAcapListAsync(AcapInstallState acapInstallState)
    {
      // Nothing is fetched unless HardwareId is non-empty and Firmware parses as a System.Version
      // such as "10.12.1".
      if (!string.IsNullOrEmpty(acapInstallState?.HardwareId))
      {
        if (System.Version.TryParse(acapInstallState?.Firmware, out Version firmware))
        {
          HardwareInfo hardware = new HardwareInfo(acapInstallState.HardwareId, firmware);

          // Releases are fetched once per hardware and firmware pair for the life of this handler.
          // A null result is cached too, so that pair is not queried again.
          if (!acapReleases.ContainsKey(hardware))
          {
            acapReleases[hardware] = await apiService.GetLatestAcapReleasesAsync(hardware: hardware);
          }
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether an update is available for a given ACAP.
    /// </summary>
    /// <param name="acapVersion">The ACAP version.</param>
    /// <param name="hardware">The hardare the ACAP is installed on.</param>
    /// <param name="hideForgotten">Indicates if the signal should be true for specific forgotten updates</param>
    /// <returns>A value indicating whether an update is available.</returns>
    public bool IsUpdateAvailable(AcapVersion acapVersion, HardwareInfo hardware, bool hideForgotten)
    {
      var update = GetAcapUpdate(acapVersion: acapVersion, hardware: hardware);
      // The forgotten check uses the offered update's version, not the installed one.
      return update != null && !(hideForgotten && this.IsVersionForgotten(acapVersion: update.AcapVersion));
    }
    
    /// <summary>
    /// Gets the latest ACAP release for a given ACAP.
    /// </summary>
    /// <param name="acapVersion">The ACAP version.</param>
    /// <param name="hardware">The hardare the ACAP is installed on.</param>
    /// <returns>The update release, or null if none is available.</returns>
    public AcapRelease GetAcapUpdate(AcapVersion acapVersion, HardwareInfo hardware)
    {
      if (!acapReleases.ContainsKey(hardware))
      {
        return null;
      }

      List<AcapRelease> releases = acapReleases[hardware];
      // Returns the first release with the same Id whose version parses higher than the installed
      // one. If either version fails to parse, no update is reported.
      return releases?.FirstOrDefault(lr => lr.AcapVersion.Id == acapVersion.Id && IsVersionLowerThanLatest(acapVersion.Version, lr.AcapVersion.Version));
    }

    /// <summary>
    /// Downloads the binary of a given ACAP release.
    /// </summary>
    /// <param name="acapRelease">The ACAP release.</param>
    /// <returns>An awaitable Task returning the binary</returns>
    public async Task<byte[]> DownloadAcapBinaryAsync(AcapRelease acapRelease)
    {
      var binary = await apiService.DownloadBinaryAsync(acapRelease: acapRelease); 

      // A null download is returned unchecked. Otherwise the SHA-256 hex must equal Hash exactly,
      // case included, or an exception is thrown.
      if (binary != null)
      {
        string hash = this.GetHash(binary: binary);
        if (hash != acapRelease.Hash)
        {
          throw new Exception("ACAP binary integrity check failed");
        }
      }
      
      return binary;
    }

    /// <summary>
    /// Downloads the release notes of a given ACAP release.
    /// </summary>
    /// <param name="acapRelease">The ACAP release.</param>
    /// <returns>An awaitable Task returning the release notes.</returns>
    public async Task<string> DownloadAcapRelNotesAsync(AcapRelease acapRelease)
    {
      return await apiService.DownloadRelNotesAsync(acapRelease: acapRelease);
    }

    public void AddForgottenVersion(AcapRelease acapRelease)
    {
      // Add and Remove depend on AcapVersion equality within the set. The file is rewritten after
      // each change, and a failed save leaves the change in memory only.
      settings.ForgottenVersions.Add(acapRelease.AcapVersion);
      this.SaveForgottenVersions();
    }

    public void RemoveForgottenVersion(AcapRelease acapRelease)
    {
      settings.ForgottenVersions.Remove(acapRelease.AcapVersion);
      this.SaveForgottenVersions();
    }

    /// <summary>
    /// Parses a string (XEP versioning or standard) to a dotnet Version object
    /// </summary>
    /// <param name="versionString">The version string to parse</param>
    /// <param name="version">The Version object set upon return</param>
    /// <returns>True if successfully parsed</returns>
    private bool TryParseVersion(string versionString, out Version version)
    {
      // A dash becomes a dot, so "1.2.3-4" parses as 1.2.3.4. A non-numeric stage such as
      // "1.2.3-beta" fails to parse.
      return Version.TryParse(versionString?.Replace('-', '.'), out version);
    }

    /// <summary>
    /// Is lower if the version is lower than the latest version
    /// </summary>
    /// <param name="versionString">This version</param>
    /// <param name="latestVersionString">The latest version to compare to</param>
    private bool IsVersionLowerThanLatest(string versionString, string latestVersionString)
    {
      if (TryParseVersion(versionString, out var comparingTo) && TryParseVersion(latestVersionString, out var updateTo))
      {
        return comparingTo < updateTo;
      }
      return false;
    }

    /// <summary>
    /// Is forgotten if the acap version has been forgotten
    /// </summary>
    /// <param name="acapVersion">This version to compare</param>
    private bool IsVersionForgotten(AcapVersion acapVersion)
    {
      // Forgetting a version also hides any update with the same Id whose version is not greater.
      // This comparison is on parsed versions, not on the version strings.
      return settings.ForgottenVersions.Any(v => v.Id == acapVersion.Id && !IsVersionLowerThanLatest(v.Version, acapVersion.Version));
    }

    [System.ComponentModel.Localizable(false)]
    private string GetHash(byte[] binary) {
      SHA256 s = SHA256.Create();
      byte[] hash = s.ComputeHash(binary);
      StringBuilder sb = new StringBuilder();
      foreach (byte h in hash)
      {
        // "x2" gives two lowercase hex digits per byte, so 0x0A becomes "0a". A SHA-256 hash gives
        // 64 characters.
        sb.Append(h.ToString("x2"));
      }
      return sb.ToString();
    }

    private void SaveForgottenVersions() {
      try {
        using (var file = new StreamWriter(filePath))
        {
          serializer.Serialize(file, settings);
        }
      } catch (Exception e) {
        Tracker.Instance.TrackError("Saving Forgotten ACAP Versions Failed", e);
      }
    }

    private void LoadForgottenVersions() {
      try {
        if (File.Exists(filePath))
        {
          using (FileStream reader = new FileStream(filePath, FileMode.Open))
          {
            // A missing file keeps the empty default settings. An unreadable file is reported and
            // replaced with empty settings.
            settings = (UpdateSettings)serializer.Deserialize(reader);
          }
        }
      } catch (Exception e) {
        Tracker.Instance.TrackError("Loading Forgotten ACAP Versions Failed", e);
        settings = new UpdateSettings();
      }
    }
  }
}
