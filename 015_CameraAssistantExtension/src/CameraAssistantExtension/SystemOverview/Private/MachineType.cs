/*
 * Classifies a machine in the system overview by its role.
 */
namespace CameraAssistantExtension.SystemOverview.Private
{
    internal enum MachineType
    {
        RecordingServer,
        ManagementServer,
        SmartClient,

        XProtectServer,
        ThisMachine,

        /// <summary>Unknown machine type.</summary>
        Unknown,
        UserClient
    }
}
