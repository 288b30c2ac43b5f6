/*
 * Holds the forgotten ACAP versions saved as XML, and the constructor starts an empty set so
 * callers can add to it at once.
 */
namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
  using System;
  using System.Collections.Generic;

  [Serializable]
  public class UpdateSettings
  {
    public UpdateSettings()
    {
      this.ForgottenVersions = new HashSet<AcapVersion>();
    }

    public HashSet<AcapVersion> ForgottenVersions { get; set; }
  }
}
