namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
  using System;

  using Telvonex.OptimizerCommon.Util;

  /// <summary>
  /// Filter devices based on a text substring.
  /// </summary>
  internal class DeviceTextFilter : IDeviceFilter {

    /// <summary>
    /// Instantiates a new text filter with the specified substring.
    /// </summary>
    /// <param name="text">The substring to filter on.</param>
    public DeviceTextFilter(string text) {
      // Trim throws on null text. After trimming, an empty filter matches every device with any
      // non-empty field, because every string contains the empty string.
      Text = text.Trim();
    }

    [System.ComponentModel.Localizable(false)]
    public string Name => "Text Filter";

    /// <summary>
    /// Get or sets the substring used for matching.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Fields are tried in the order Model, Name, Host, SerialNumber, then folder names up to the
    /// root. The first hit returns true.
    /// </summary>
    public bool IsMatch(Device device) {
      if (MatchText(device.Model)) {
        return true;
      } else if (MatchText(device.Name)) {
        return true;
      } else if (MatchText(device.Host)) {
        return true;
      } else if (MatchText(device.SerialNumber)) {
        return true;
      } else if (MatchParentFolders(device.ParentFolder)) {
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// Recursively match on the parent folders for the specified folder.
    /// If any match is found the method will return true.
    /// </summary>
    /// <param name="parentFolder"></param>
    /// <returns></returns>
    private bool MatchParentFolders(Folder parentFolder) {
      // Recursion stops at a folder with no parent, so depth equals folder nesting.
      if (parentFolder == null) {
        return false;
      } else if (MatchText(parentFolder.Name)) {
        return true;
      } else {
        return MatchParentFolders(parentFolder.Parent);
      }
    }

    /// <summary>
    /// Matches on a substring. Internally compares lowercase verisons on the strings.
    /// </summary>
    /// <param name="text"></param>
    /// <returns>true if text contains Text member.</returns>
    private bool MatchText(string text) {
      if (string.IsNullOrEmpty(text)) {
        return false;
      } else {
        // Both sides are lowercased with the invariant culture, so "TELVONEX" matches "telvonex" whatever
        // the current culture is.
        return text.ToLowerInvariant().Contains(Text.ToLowerInvariant());
      }
    }
  }
}
