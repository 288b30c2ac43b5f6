/*
 * Top object of a site design export: the file version and type strings as read, and the Settings
 * object that holds items, schedules and maps.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdRoot
    {
        [JsonConstructor]
        public SdRoot(string fileVersion, string fileType, SdSettings settings)
        {
            FileVersion = fileVersion;
            FileType = fileType;
            Settings = settings;
        }

        public string FileVersion { get; }
        public string FileType { get; }
        public SdSettings Settings { get; }
    }
}
