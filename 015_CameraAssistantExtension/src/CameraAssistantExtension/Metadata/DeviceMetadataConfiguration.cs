/*
 * Holds one device's metadata state for binding: status flags, capability flags and the three
 * toggle commands that change settings. Each setter raises PropertyChanged under its own name.
 * Setters that feed a computed tooltip also raise the tooltip's name, so bound views refresh it.
 * The toggle commands take this object as their parameter, read and rewrite its nullable flags,
 * and apply changes to every entry of MetadataItems.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Util;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.Metadata
{
   internal class DeviceMetadataConfiguration : INotifyPropertyChanged
   {
      /// <summary>
      /// Starts as an empty delegate so that setters can raise the event without a null check.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged = delegate { }; 
      private bool isError;
      private bool isEnabled;
      private bool isOnline;
      private bool isMetadataDeviceEnabled;
      /// <summary>
      /// Null means the current setting is unknown; the matching toggle command's CanExecute
      /// returns false while it is null.
      /// </summary>
      private bool? isAnalyticsDataEnabled;
      private bool? isEventDataEnabled;
      private bool isConsolidatedMetadataSupported;
      private bool isConsolidatedMetadataEnabled;
      private AnalyticsCapabilities? metadataCapabilities;
      private AnalyticsCapabilities? enabledMetadataCapabilities;

      public DeviceMetadataConfiguration(Device device)
      {
         Device = device;
      }

      /// <summary>
      /// This leaves Device null, and DeviceToolTip reads Device.Name, so that tooltip needs the
      /// other constructor.
      /// </summary>
      public DeviceMetadataConfiguration()
      {
      }

      public Device Device { get; }

      /// <summary>
      /// The checks run in order and the first match wins. For example, a device that is both
      /// disabled and offline shows only the disabled text.
      /// </summary>
      public string DeviceToolTip
      {
         get
         {
            if (!IsEnabled)
            {
               return $"{Device.Name} - {Properties.Resources.DeviceStatusDisabled}";
            }

            if (!IsOnline)
            {
               return $"{Device.Name} - {Properties.Resources.DeviceStatusOffline}";
            }

            if (!IsMetadataDeviceEnabled)
            {
               return $"{Device.Name} - {Properties.Resources.MetadataDeviceNotEnabledTooltip}";
            }

            return Device.Name;
         }
      }

      /// <summary>
      /// Returns null when EnabledCapabilities is null. Returns the unknown text when
      /// EnabledCapabilities is exactly Unknown. Otherwise it returns the prefix followed by the
      /// phrases from GetTooltips, with the last comma turned into "and".
      /// </summary>
      public string CapabilitiesToolTip
      {
         get
         {
            if (EnabledCapabilities == null)
            {
               return null;
            }

            List<string> tooltips = new List<string>();
            AnalyticsCapabilities flags = EnabledCapabilities.Value;

            // This is an equality test, so Unknown combined with other bits falls through to
            // GetTooltips.
            if (flags == AnalyticsCapabilities.Unknown)
            {
               return Properties.Resources.AnalyticsCapabilitiesToolTipUnknown;
            }

            tooltips = GetTooltips(flags);

            string delimiter = Properties.Resources.DelimiterComma + " ";
            string toolTip = Properties.Resources.AnalyticsCapabilitiesToolTipPrefix + " " + string.Join(delimiter, tooltips);
            int index = toolTip.LastIndexOf(delimiter); // find index of last comma and replace with " and "

            // Example: ObjectTypes|VehicleTypes|Speed gives the Humans, VehicleTypes and Speed
            // phrases, joined as "prefix Humans, VehicleTypes, Speed" and then turned into "prefix
            // Humans, VehicleTypes and Speed". With one phrase there is no delimiter, so the text
            // is returned as is. An empty list yields the prefix plus a trailing space.
            return index != -1 ? toolTip.Remove(index, delimiter.Length).Insert(index, " " + Properties.Resources.DelimiterAnd + " ") : toolTip;
         }
      }

      public bool IsError
      {
         get => isError;
         set
         {
            isError = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsError)));
         }
      }

      public bool IsEnabled
      {
         get => isEnabled;
         set
         {
            isEnabled = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            // DeviceToolTip depends on this flag, so its bindings must be told to re-read it as
            // well.
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DeviceToolTip)));
         }
      }

      public bool IsOnline
      {
         get => isOnline;
         set
         {
            isOnline = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsOnline)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DeviceToolTip)));
         }
      }

      public bool IsMetadataDeviceEnabled
      {
         get => isMetadataDeviceEnabled;
         set
         {
            isMetadataDeviceEnabled = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsMetadataDeviceEnabled)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DeviceToolTip)));
         }
      }

      public bool? IsAnalyticsDataEnabled
      {
         get => isAnalyticsDataEnabled;
         set
         {
            isAnalyticsDataEnabled = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsAnalyticsDataEnabled)));
         }
      }

      public bool? IsEventDataEnabled
      {
         get => isEventDataEnabled;
         set
         {
            isEventDataEnabled = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsEventDataEnabled)));
         }
      }

      public bool IsConsolidatedMetadataSupported
      {
         get => isConsolidatedMetadataSupported;
         set
         {
            isConsolidatedMetadataSupported = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsConsolidatedMetadataSupported)));
         }
      }

      public bool IsConsolidatedMetadataEnabled
      {
         get => isConsolidatedMetadataEnabled;
         set
         {
            isConsolidatedMetadataEnabled = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsConsolidatedMetadataEnabled)));
         }
      }

      public AnalyticsCapabilities? AllCapabilities
      {
         get => metadataCapabilities;
         set
         {
            metadataCapabilities = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(AllCapabilities)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(CapabilitiesToolTip)));
         }
      }

      /// <summary>
      /// CapabilitiesToolTip reads only this value, so each assignment also raises that tooltip's
      /// name.
      /// </summary>
      public AnalyticsCapabilities? EnabledCapabilities
      {
         get => enabledMetadataCapabilities;
         set
         {
            enabledMetadataCapabilities = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(EnabledCapabilities)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(CapabilitiesToolTip)));
         }
      }

      /// <summary>
      /// Each row keeps its commands so that its bound controls can reach them; assigning one
      /// raises a change so those bindings pick it up.
      /// </summary>
      private ToggleConsolidatedMetadataCommand toggleConsolidatedMetadataCommand;

      public ToggleConsolidatedMetadataCommand ToggleConsolidatedMetadataCommand
      {
         get => toggleConsolidatedMetadataCommand;
         set
         {
            toggleConsolidatedMetadataCommand = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ToggleConsolidatedMetadataCommand)));
         }
      }

      private ToggleAnalyticsSettingCommand toggleAnalyticsSettingCommand;

      public ToggleAnalyticsSettingCommand ToggleAnalyticsSettingCommand
      {
         get => toggleAnalyticsSettingCommand;
         set
         {
            toggleAnalyticsSettingCommand = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ToggleAnalyticsSettingCommand)));
         }
      }

      private ToggleEventSettingCommand toggleEventSettingCommand;

      public ToggleEventSettingCommand ToggleEventSettingCommand
      {
         get => toggleEventSettingCommand;
         set
         {
            toggleEventSettingCommand = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ToggleEventSettingCommand)));
         }
      }

      /// <summary>
      /// The configuration items the toggle commands loop over, applying the same setting to each
      /// in list order.
      /// </summary>
      internal List<ConfigurationItem> MetadataItems { get; set; }

      /// <summary>
      /// Phrases are added in a fixed order: humans, vehicles, speed, license plate. Without
      /// ObjectTypes, the speed, license plate and vehicle bits are ignored, and only ObjectShape
      /// can add a phrase. For example, 66 (ObjectShape|Speed) gives just the shapes phrase.
      /// VehicleColors counts only together with VehicleTypes.
      /// </summary>
      private static List<string> GetTooltips(AnalyticsCapabilities flags)
      {
         List<string> tooltips = new List<string>();
         if (flags.HasFlag(AnalyticsCapabilities.ObjectTypes))
         {
            if (flags.HasFlag(AnalyticsCapabilities.ClothingColors))
            {
               tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipHumansWithColor);
            }
            else
            {
               tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipHumans);
            }

            if (flags.HasFlag(AnalyticsCapabilities.VehicleTypes))
            {
               if (flags.HasFlag(AnalyticsCapabilities.VehicleColors))
               {
                  tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipVehicleTypesWithColor);
               }
               else
               {
                  tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipVehicleTypes);
               }
            }
            else
            {
               tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipVehicles);
            }

            if (flags.HasFlag(AnalyticsCapabilities.Speed))
            {
               tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipSpeed);
            }

            if (flags.HasFlag(AnalyticsCapabilities.LicensePlateInfo))
            {
               tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipLicensePlate);
            }
         }
         else if (flags.HasFlag(AnalyticsCapabilities.ObjectShape))
         {
            tooltips.Add(Properties.Resources.AnalyticsCapabilitiesToolTipShapes);
         }

         return tooltips;
      }
   }
}
