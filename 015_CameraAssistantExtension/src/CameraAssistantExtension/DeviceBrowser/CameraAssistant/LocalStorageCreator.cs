namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
  using System.Collections.Generic;

  using Telvonex.OptimizerCommon;

  /// <summary>
  /// Used to create the strings added to the local storage based on the settings of the application.
  /// The string are only used for MineNo for Milestone XProtect VMS with the web browser control.
  /// This is not for MineNo for Milestone XProtect VMS with a simple browser.
  /// </summary>
  [System.ComponentModel.Localizable(false)]
  internal class LocalStorageCreator
  {
    /// <summary>
    /// Creates a dictionary with the core strings for MineNo for Milestone XProtect VMS.
    /// </summary>
    /// <returns>The dictionary.</returns>
    public static Dictionary<string, string> CreateCameraAssistantSet()
    {
      // A new dictionary is built on every call, so Add cannot meet a key left from an earlier
      // call.
      var set = new Dictionary<string, string>();
      // The one usage setting is copied into four keys as the strings "true" or "false", not as
      // booleans.
      string trueOrFalse = Settings.UsageDataCollectionEnabled ? "true" : "false";
      set.Add("collectGAStatisticsvmd", trueOrFalse);
      set.Add("collectGAStatisticsmotionguard", trueOrFalse);
      set.Add("collectGAStatisticsfenceguard", trueOrFalse);
      set.Add("collectGAStatisticsloiteringguard", trueOrFalse);
      set.Add("VMS", "Milestone");

      return set;
    }
  }
}
