namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
  using Newtonsoft.Json;

  /// <summary>
  /// JsonProperty names bind to the store's JSON fields; C# property names can change, but the
  /// attribute strings must stay the same.
  /// </summary>
  [System.ComponentModel.Localizable(false)]
  internal class AcapRelease
  {
    /// <summary>
    /// Gets or sets the ACAP ID.
    /// </summary>
    [JsonProperty("appId")]
    public int AcapId { get; set; }

    /// <summary>
    /// Gets or sets the ACAP name.
    /// </summary>
    [JsonProperty("appName")]
    public string AcapName { get; set; }

    /// <summary>
    /// Gets or sets the ACAP hash.
    /// </summary>
    [JsonProperty("releaseHash")]
    public string Hash { get; set; }

    /// <summary>
    /// Gets or sets the ACAP release ID.
    /// </summary>
    [JsonProperty("releaseId")]
    public int ReleaseId { get; set; }

    /// <summary>
    /// Gets or sets true if this is the latest version.
    /// </summary>
    [JsonProperty("latest")]
    public bool IsLatest { get; set; }

    /// <summary>
    /// Gets or sets the ACAP version major.
    /// </summary>
    [JsonProperty("major")]
    public string VersionMajor { get; set; }

    /// <summary>
    /// Gets or sets the ACAP version minor.
    /// </summary>
    [JsonProperty("minor")]
    public string VersionMinor { get; set; }

    /// <summary>
    /// Gets or sets the ACAP version patch.
    /// </summary>
    [JsonProperty("patch")]
    public string VersionPatch { get; set; }

    /// <summary>
    /// Gets or sets the ACAP version stage.
    /// </summary>
    [JsonProperty("stage")]
    public string VersionStage { get; set; }

    /// <summary>
    /// Gets the ACAP version.
    /// </summary>
    public AcapVersion AcapVersion
    {
      get
      {
        // Example: major "2", minor "1", patch "0" and stage "beta" give "2.1.0-beta"; with no
        // stage the result is "2.1.0".
        string versionString = VersionMajor + "." + VersionMinor + "." + VersionPatch;

        if (!string.IsNullOrEmpty(VersionStage))
        {
          versionString += "-" + VersionStage;
        }

        // A new AcapVersion is built on every read, with AcapId as its Id.
        return new AcapVersion(AcapId, versionString);
      }
    }
  }
}
