/*
 * Holds a camera's display name and ID as read-only values set once by the constructor.
 */
namespace CameraAssistantExtension.AudioEdge.Admin.Forms.CameraList
{
    internal class ListBoxCamera
    {
        public ListBoxCamera(string name, string cameraId)
        {
            Name = name;
            CameraId = cameraId;
        }

        public string Name { get; }

        public string CameraId { get; }
    }
}
