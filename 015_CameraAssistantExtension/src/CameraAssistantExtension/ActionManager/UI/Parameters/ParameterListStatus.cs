/*
 * States a parameter list can report: not initialized, loading, error, or empty.
 */
namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public enum ParameterListStatus
    {
        NotInitialized, Loading, Error, EmptyList
    }
}
