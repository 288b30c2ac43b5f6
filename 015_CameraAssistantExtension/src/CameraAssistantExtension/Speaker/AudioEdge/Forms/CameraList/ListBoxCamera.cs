/*
 * Immutable pair of display name and camera id for one list box entry, set once in the
 * constructor.
 */
namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.CameraList
{
    internal class ListBoxCamera
    {
        public ListBoxCamera(string name, string cameraId)
        {
            this.Name = name;
            this.CameraId = cameraId;
        }

        public string Name { get; }

        public string CameraId { get; }
    }
}
