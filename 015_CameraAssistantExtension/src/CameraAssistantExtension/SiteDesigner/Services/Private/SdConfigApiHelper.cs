/*
 * Turns a Configuration API item's type into a display label. Hardware and six device kinds map to
 * resource strings, and any other type shows its raw ItemType. Non-hardware labels can also get a
 * one-based channel number read from the item's Channel property.
 */
using System.Linq;
using CameraAssistantExtension.Properties;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal static class SdConfigApiHelper
    {
        /// <summary>
        /// Hardware returns early with its label, so it never gets a channel suffix, even when
        /// includeChannel is true.
        /// </summary>
        public static string GetItemTypeNiceName(this ConfigurationItem item, bool includeChannel)
        {
            string typeName;
            if (item.ItemType == "Hardware")
            {
                typeName = Resources.SdResultHardware;
            }
            else
            {
                switch (item.ItemType)
                {
                    case "Camera":
                        typeName = Resources.SdResultCamera;
                        break;
                    case "Microphone":
                        typeName = Resources.SdResultMicrophone;
                        break;
                    case "Speaker":
                        typeName = Resources.SdResultSpeaker;
                        break;
                    case "Metadata":
                        typeName = Resources.SdResultMetadata;
                        break;
                    case "InputEvent":
                        typeName = Resources.SdResultInput;
                        break;
                    case "Output":
                        typeName = Resources.SdResultOutput;
                        break;
                    default:
                        // Unknown types fall back to the ItemType string unchanged.
                        typeName = item.ItemType;
                        break;
                }

                if (includeChannel)
                {
                    // The ?. gives null when no Channel property exists, and int.TryParse then
                    // returns false.
                    string channelNo = item.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value;
                    if (int.TryParse(channelNo, out var channel))
                    {
                        // Channel is stored zero-based, so a camera with Channel "0" gets its
                        // label followed by " 1"; a missing or non-numeric value adds no number.
                        typeName = $"{typeName} {channel + 1}";
                    }
                }
            }

            return typeName;
        }
    }
}
