/*
 * Keys cached release lists by hardware id plus firmware version, with value equality, so equal
 * pairs built as separate instances find the same dictionary entry.
 */
namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
  using System;

  using Version = System.Version;

  internal class HardwareInfo
  {
    public HardwareInfo(string hardwareId, Version firmware)
    {
      HardwareId = hardwareId;
      Firmware = firmware;
    }

    public string HardwareId { get; }

    public Version Firmware { get; }

    public override bool Equals(object obj)
    {
      // Id comparison is ordinal and case-sensitive, and neither property may be null here or in
      // GetHashCode.
      return obj is HardwareInfo hardware && hardware.HardwareId.Equals(HardwareId) && hardware.Firmware.Equals(Firmware);
    }

    public override int GetHashCode()
    {
      int hashCode = -489192928;
      hashCode = (hashCode * -1218950198) + HardwareId.GetHashCode();
      hashCode = (hashCode * -1218950198) + Firmware.GetHashCode();
      return hashCode;
    }
  }
}
