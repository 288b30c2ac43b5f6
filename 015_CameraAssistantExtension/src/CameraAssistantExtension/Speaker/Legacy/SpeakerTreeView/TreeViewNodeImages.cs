/*
 * Image keys for speaker tree nodes, set to explicit non-contiguous values.
 */
namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
    public enum TreeViewNodeImages
    {
        /// <summary>
        /// Casting these members to int gives exactly 2, 3, 4, 6 and 7, not 0 to 4.
        /// </summary>
        SpeakerKey = 2,
        SpeakerGroupKey = 3,
        DisconnectedKey = 4,
        AccessDeniedKey = 6,
        SpeakerErrorKey = 7,
    }
}
