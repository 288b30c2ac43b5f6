namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Enumeration of the possible images used for a camera node
    /// </summary>
    public enum CameraTreeNodeImages
    {
        /// <summary>
        /// Keys of images for camera tree nodes.
        /// </summary>
        FolderKey,
        CameraKey,
        DisconnectedKey
    }
}
