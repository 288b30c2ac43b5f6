/*
 * Compares a module's version with a reference: unknown, equal, older or newer.
 */
namespace CameraAssistantExtension.SystemOverview
{
    internal enum ModuleVersionStatus
    {
        Unknown,
        UpToDate,
        Behind,
        Ahead
    }
}
