/*
 * Turns a machine type into its localized display name through an extension method, which
 * ServiceInfo.Name uses for its label.
 */
using System.Diagnostics.CodeAnalysis;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.SystemOverview.Private;

internal static class MachineTypeDescription
{
    /// <summary>
    /// Each listed type maps to its own resource string. Any other value falls back to the enum
    /// member's name, or to its number when it has no name.
    /// </summary>
    [SuppressMessage("Style", "IDE0066:Convert switch statement to expression", Justification = "<Pending>")]
    public static string AsDisplayString(this MachineType type) =>
        type switch
        {
            MachineType.RecordingServer => Resources.MachineTypeRecordingServer,
            MachineType.ManagementServer => Resources.MachineTypeManagementServer,
            MachineType.SmartClient => Resources.MachineTypeSmartClient,
            MachineType.XProtectServer => Resources.MachineTypeXProtectServer,
            MachineType.ThisMachine => Resources.MachineTypeThisMachine,
            MachineType.Unknown => Resources.MachineTypeUnknown,
            MachineType.UserClient => Resources.MachineTypeUserClient,
            _ => type.ToString(),
        };
}
