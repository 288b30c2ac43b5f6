/*
 * Holds the per-device state shown in the metadata configuration view: status flags, analytics,
 * event and consolidated metadata flags, capability flags and the commands bound to the device.
 * Every setter stores its value and raises PropertyChanged for itself. Setters whose value feeds a
 * computed tooltip also raise the change for DeviceToolTip or CapabilitiesToolTip, so bindings
 * re-read the text. The command factories read and write these flags and MetadataItems. The view
 * model makes no device calls of its own.
 */
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.Metadata
{
    internal class DeviceMetadataConfigurationViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceMetadataConfigurationViewModel(Device device)
        {
            Device = device;
        }

        /// <summary>
        /// Leaves Device and MetadataItems null and every flag at its field default.
        /// </summary>
        public DeviceMetadataConfigurationViewModel()
        {
        }

        public Device Device { get; }

        /// <summary>
        /// The checks run in order and the first failing one decides the text, so a device that is
        /// both disabled and offline shows only the disabled status. The bare device name means all
        /// four checks passed.
        /// </summary>
        [Localizable(false)]
        public string DeviceToolTip
        {
            get
            {
                if (!HasDeviceState)
                    return $"{Device.Name} - {Resources.DeviceStatusUnknown}";
                if (!IsEnabled)
                    return $"{Device.Name} - {Resources.DeviceStatusDisabled}";
                if (!IsOnline)
                    return $"{Device.Name} - {Resources.DeviceStatusOffline}";
                if (!IsMetadataDeviceEnabled)
                    return $"{Device.Name} - {Resources.MetadataDeviceNotEnabledTooltip}";
                return Device.Name;
            }
        }

        /// <summary>
        /// Built from EnabledCapabilities, not AllCapabilities. A null value gives no tooltip, and
        /// None gives the unknown-capabilities text.
        /// </summary>
        public string CapabilitiesToolTip
        {
            get
            {
                if (!EnabledCapabilities.HasValue)
                    return null;

                List<string> tooltips = new List<string>();

                var metadataCapabilities = EnabledCapabilities.Value;
                if (metadataCapabilities == AnalyticsCapabilities.None)
                {
                    return Resources.AnalyticsCapabilitiesToolTipUnknown;
                }

                tooltips = GetTooltips(metadataCapabilities);

                // The parts are joined with the comma resource plus a space, then the last such
                // delimiter is replaced by the "and" resource between spaces. For example, parts
                // A, B and C give "prefix A, B and C". A single part contains no delimiter and is
                // returned as joined. An empty list leaves only the prefix followed by a space.
                string delimiter = $"{Resources.DelimiterComma} ";
                string toolTip = $"{Resources.AnalyticsCapabilitiesToolTipPrefix} {string.Join(delimiter, tooltips)}";

                int index = toolTip.LastIndexOf(delimiter);
                if (index != -1)
                    return toolTip.Remove(index, delimiter.Length).Insert(index, $" {Resources.DelimiterAnd} ");

                return toolTip;
            }
        }

        public bool HasDeviceState
        {
            get => hasDeviceState;
            set
            {
                hasDeviceState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasDeviceState"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceToolTip"));
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceToolTip"));
            }
        }

        public bool IsOnline
        {
            get => isOnline;
            set
            {
                isOnline = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOnline"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceToolTip"));
            }
        }

        public bool IsMetadataDeviceEnabled
        {
            get => isMetadataDeviceEnabled;
            set
            {
                isMetadataDeviceEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsMetadataDeviceEnabled"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceToolTip"));
            }
        }

        /// <summary>
        /// Null until assigned. The consolidated metadata command sets it to true after enabling
        /// consolidated metadata, because that step turns analytics on for every item.
        /// </summary>
        public bool? IsAnalyticsDataEnabled
        {
            get => isAnalyticsDataEnabled;
            set
            {
                isAnalyticsDataEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAnalyticsDataEnabled"));
            }
        }

        /// <summary>
        /// Null until assigned. The event toggle command reads its Value, so it must be set before
        /// that command runs.
        /// </summary>
        public bool? IsEventDataEnabled
        {
            get => isEventDataEnabled;
            set
            {
                isEventDataEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEventDataEnabled"));
            }
        }

        public bool IsConsolidatedMetadataSupported
        {
            get => isConsolidatedMetadataSupported;
            set
            {
                isConsolidatedMetadataSupported = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsConsolidatedMetadataSupported"));
            }
        }

        /// <summary>
        /// Flipped by the consolidated metadata command, which also copies it into the cached
        /// metadata record for the camera.
        /// </summary>
        public bool IsConsolidatedMetadataEnabled
        {
            get => isConsolidatedMetadataEnabled;
            set
            {
                isConsolidatedMetadataEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsConsolidatedMetadataEnabled"));
            }
        }

        /// <summary>
        /// Backed by the field named metadataCapabilities. Its setter raises the
        /// CapabilitiesToolTip change, but that tooltip reads only EnabledCapabilities.
        /// </summary>
        public AnalyticsCapabilities? AllCapabilities
        {
            get => metadataCapabilities;
            set
            {
                metadataCapabilities = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AllCapabilities"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CapabilitiesToolTip"));
            }
        }

        public AnalyticsCapabilities? EnabledCapabilities
        {
            get => enabledMetadataCapabilities;
            set
            {
                enabledMetadataCapabilities = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnabledCapabilities"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CapabilitiesToolTip"));
            }
        }

        /// <summary>
        /// The command factories shown build commands that act on the view model passed as the
        /// parameter, not on the instance that holds the property.
        /// </summary>
        public IRelayCommand<DeviceMetadataConfigurationViewModel> ToggleConsolidatedMetadataCommand
        {
            get => toggleConsolidatedMetadataCommand;
            set
            {
                toggleConsolidatedMetadataCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToggleConsolidatedMetadataCommand"));
            }
        }

        public IRelayCommand<DeviceMetadataConfigurationViewModel> ToggleAnalyticsSettingCommand
        {
            get => toggleAnalyticsSettingCommand;
            set
            {
                toggleAnalyticsSettingCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToggleAnalyticsSettingCommand"));
            }
        }

        public IRelayCommand<DeviceMetadataConfigurationViewModel> ToggleEventSettingCommand
        {
            get => toggleEventSettingCommand;
            set
            {
                toggleEventSettingCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToggleEventSettingCommand"));
            }
        }

        public IRelayCommand<DeviceMetadataConfigurationViewModel> UpdateConfigurationCommand
        {
            get => updateConfigurationCommand;
            set
            {
                updateConfigurationCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UpdateConfigurationCommand"));
            }
        }

        /// <summary>
        /// The device's metadata configuration items. The toggle commands iterate over this list,
        /// so it must be set before they run. It raises no change notification.
        /// </summary>
        internal List<ConfigurationItem> MetadataItems { get; set; }

        /// <summary>
        /// Humans and vehicles are only listed when ObjectTypes is set, and speed and license
        /// plate depend on it too. ObjectShape alone gives only the generic shapes entry, and
        /// neither flag gives an empty list.
        /// </summary>
        private static List<string> GetTooltips(AnalyticsCapabilities flags)
        {
            List<string> tooltips = new List<string>();

            // For example, ObjectTypes with ClothingColors and Speed yields the humans-with-color,
            // generic vehicles and speed entries, in that order.
            if (flags.HasFlag(AnalyticsCapabilities.ObjectTypes))
            {
                if (flags.HasFlag(AnalyticsCapabilities.ClothingColors))
                    tooltips.Add(Resources.AnalyticsCapabilitiesToolTipHumansWithColor);
                else
                    tooltips.Add(Resources.AnalyticsCapabilitiesToolTipHumans);
                // The vehicle entry depends on VehicleTypes and VehicleColors. Whenever
                // ObjectTypes is set, a humans entry and some vehicle entry are always added, so
                // the list then has at least two parts.
                if (flags.HasFlag(AnalyticsCapabilities.VehicleTypes))
                {
                    if (flags.HasFlag(AnalyticsCapabilities.VehicleColors))
                        tooltips.Add(Resources.AnalyticsCapabilitiesToolTipVehicleTypesWithColor);
                    else
                        tooltips.Add(Resources.AnalyticsCapabilitiesToolTipVehicleTypes);
                }
                else
                    tooltips.Add(Resources.AnalyticsCapabilitiesToolTipVehicles);
                if (flags.HasFlag(AnalyticsCapabilities.Speed))
                    tooltips.Add(Resources.AnalyticsCapabilitiesToolTipSpeed);
                if (flags.HasFlag(AnalyticsCapabilities.LicensePlateInfo))
                    tooltips.Add(Resources.AnalyticsCapabilitiesToolTipLicensePlate);
            }
            else if (flags.HasFlag(AnalyticsCapabilities.ObjectShape))
                tooltips.Add(Resources.AnalyticsCapabilitiesToolTipShapes);

            return tooltips;
        }

        /// <summary>
        /// All fields start false or null, so a fresh instance shows the unknown-status device
        /// tooltip and no capabilities tooltip.
        /// </summary>
        private bool hasDeviceState = false;
        private bool isEnabled = false;
        private bool isOnline = false;
        private bool isMetadataDeviceEnabled = false;
        private bool? isAnalyticsDataEnabled = null;
        private bool? isEventDataEnabled = null;
        private bool isConsolidatedMetadataSupported = false;
        private bool isConsolidatedMetadataEnabled = false;
        private AnalyticsCapabilities? metadataCapabilities = null;
        private AnalyticsCapabilities? enabledMetadataCapabilities = null;
        private IRelayCommand<DeviceMetadataConfigurationViewModel> toggleConsolidatedMetadataCommand = null;
        private IRelayCommand<DeviceMetadataConfigurationViewModel> toggleAnalyticsSettingCommand = null;
        private IRelayCommand<DeviceMetadataConfigurationViewModel> toggleEventSettingCommand = null;
        private IRelayCommand<DeviceMetadataConfigurationViewModel> updateConfigurationCommand = null;
    }
}
