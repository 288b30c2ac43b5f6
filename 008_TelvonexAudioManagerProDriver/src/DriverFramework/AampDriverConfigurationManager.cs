/*
 * Describes the Audio Manager Pro hardware to the driver framework: its product information, its
 * hardware settings with the matching setup field, and the devices it exposes. Product data mixes
 * values from the container's DriverInfo, the constants in Definitions and the container's
 * connection manager (MAC address and serial number), so it relies on the container being an
 * AampDriverContainer with a working connection manager. The device list is fixed: one metadata
 * device and eight speaker devices, each with an empty stream list. Errors while building product
 * information or devices are tracked and rethrown so the framework still sees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;

namespace Telvonex.AudioManagerProDriver.DriverFramework
{
    class AampDriverConfigurationManager : ConfigurationManager
    {
        /// <summary>
        /// Takes only an AampDriverContainer, which GetDriverContainer relies on when it casts
        /// Container back.
        /// </summary>
        public AampDriverConfigurationManager(AampDriverContainer container)
            : base(container)
        { }

        protected override ProductInformation FetchProductInformation()
        {
            try
            {
                // DriverInfo comes from the definition's CreateDriverInfo; if that returned null,
                // this line throws and the exception is tracked and rethrown.
                var driverInfo = GetDriverContainer().Definition.DriverInfo;
                // First() takes the single product Definitions supplies; an empty
                // SupportedProducts list would throw InvalidOperationException.
                var product = driverInfo.SupportedProducts.First();
                return new ProductInformation
                {
                    ProductId = product.Id,
                    ProductName = product.Name,
                    ProductVersion = driverInfo.Version,
                    MacAddress = GetDriverContainer().ConnectionManager.MacAddress,
                    FirmwareVersion = Definitions.DriverFirmwareVersion,
                    Firmware = Definitions.Firmware,
                    HardwareName = Definitions.HardwareName,
                    SerialNumber = GetDriverContainer().ConnectionManager.SerialNumber
                };
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        protected override IDictionary<string, string> BuildHardwareSettings()
        {
            // Registers the public key setting with an empty starting value; its key must match
            // the field key in BuildFields for the two to line up.
            return new Dictionary<string, string> { { Definitions.PublicKeySettingKey, string.Empty } };
        }

        protected override ICollection<ISetupField> BuildFields()
        {
            var fields = new List<ISetupField>();
            // The field is hidden from the user (IsVisible false) but not read-only, and it shares
            // its reference ID with nothing else in Definitions.
            fields.Add(new StringSetupField
            {
                Key = Definitions.PublicKeySettingKey,
                IsVisible = false,
                DisplayName = Definitions.PublicKeySettingDisplayName,
                IsReadOnly = false,
                ReferenceId = Definitions.PublicKeyRefId,
                DefaultValue = string.Empty
            });
            return fields;
        }

        protected override ICollection<DeviceDefinitionBase> BuildDevices()
        {
            try
            {
                return new List<DeviceDefinitionBase>
                {
                    new MetadataDeviceDefinition
                    {
                        // Names come from resource format strings filled with the device number,
                        // for example SpeakerDeviceString with 3 for the third speaker; DeviceId
                        // is the GUID's default hyphenated string, and no device declares any
                        // streams.
                        DisplayName = string.Format(Properties.Resources.MetadataDeviceString, 1),
                        DeviceId = Definitions.Metadata1.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 1),
                        DeviceId = Definitions.Speaker1.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 2),
                        DeviceId = Definitions.Speaker2.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 3),
                        DeviceId = Definitions.Speaker3.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 4),
                        DeviceId = Definitions.Speaker4.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 5),
                        DeviceId = Definitions.Speaker5.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 6),
                        DeviceId = Definitions.Speaker6.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 7),
                        DeviceId = Definitions.Speaker7.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                    new SpeakerDeviceDefinition
                    {
                        DisplayName = string.Format(Properties.Resources.SpeakerDeviceString, 8),
                        DeviceId = Definitions.Speaker8.ToString(),
                        Streams = new List<StreamDefinition>()
                    },
                };
            }
            catch (Exception ex)
            {
                // Logged as well as tracked here, unlike in FetchProductInformation, which only
                // tracks.
                Log.Error("Error building devices", ex);
                Tracker.Instance.TrackException(ex);
                throw;
            }
        }

        /// <summary>
        /// Yields null if Container is of another type, in which case the callers above throw
        /// NullReferenceException.
        /// </summary>
        private AampDriverContainer GetDriverContainer() => Container as AampDriverContainer;
    }
}
