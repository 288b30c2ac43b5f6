namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Enumeration of the possible types of nodes that are allowed by the control
    /// </summary>
    public enum CameraTreeViewNodeTypes
    {
        /// <summary>
        /// Types of nodes the camera tree allows.
        /// </summary>
        Camera,
        Folder,
        Root
    }
}
