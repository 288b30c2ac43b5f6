/*
 * Bit flags for the analytics a device's metadata reports, which can be combined; None is zero.
 */
using System;

namespace CameraAssistantExtension.Metadata
{
   [Flags]
   internal enum AnalyticsCapabilities
   {
      None = 0,
      Unknown = 1,
      ObjectShape = 2,
      ObjectTypes = 4,
      VehicleTypes = 8,
      VehicleColors = 16,
      ClothingColors = 32,
      Speed = 64,
      LicensePlateInfo = 128,
   }
}
