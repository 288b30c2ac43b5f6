/*
 * State of a feature: enabled, undetermined, or disabled.
 */
namespace CameraAssistantExtension.OperatorControls.Services
{
    internal enum OscFeatureStatus
    {
        Enabled,
        Undetermined,
        Disabled
    }
}
