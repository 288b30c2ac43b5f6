/*
 * Plain data pairing a clip's display name with its path.
 */
namespace CameraAssistantExtension.Speaker.Common.MediaList
{
    internal class LocalMediaClip
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
