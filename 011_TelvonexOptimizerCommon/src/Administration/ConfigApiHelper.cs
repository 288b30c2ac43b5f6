using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public static class ConfigApiHelper
    {
        /// <summary>
        /// The device folders of a hardware item; used when the caller names no item types.
        /// </summary>
        private static readonly string[] DeviceFolderTypes =
        {
            "CameraFolder", "SpeakerFolder", "MicrophoneFolder", "MetadataFolder", "InputEventFolder", "OutputFolder"
        };

        /// <summary>
        /// Matches on the exact key and takes the first match; property is null when no key
        /// matches.
        /// </summary>
        public static bool TryGetProperty(this ConfigurationItem configItem, string propertyKey, out Property property)
        {
            property = configItem?.Properties?.FirstOrDefault(p => p.Key == propertyKey);
            return property != null;
        }

        /// <summary>
        /// Returns null when the item has no property with the key.
        /// </summary>
        public static Property GetProperty(this ConfigurationItem configItem, string propertyKey)
        {
            TryGetProperty(configItem, propertyKey, out Property property);
            return property;
        }

        /// <summary>
        /// A null item is never valid. Without validItemTypes only the device folders count.
        /// </summary>
        public static bool IsValidSubItemType(ConfigurationItem configItem, IEnumerable<string> validItemTypes)
        {
            if (configItem == null)
                return false;

            return (validItemTypes ?? DeviceFolderTypes).Contains(configItem.ItemType);
        }

        /// <summary>
        /// Changes the value on the local item only; it reaches the server with the next save of
        /// the item.
        /// </summary>
        public static void SetPropertyNoServerValidation(this ConfigurationItem configItem, string propertyKey, string value)
        {
            if (!TryGetProperty(configItem, propertyKey, out Property property))
                throw new ConfigApiException(propertyKey + " could not be set");

            property.Value = value;
        }
    }
}
