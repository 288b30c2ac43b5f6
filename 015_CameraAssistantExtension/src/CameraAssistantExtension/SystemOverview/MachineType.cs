/*
 * Enumerates machine kinds, each with a Description attribute holding readable display text.
 * Values are numbered from zero in declaration order, so reordering members changes their numbers.
 */
using System.ComponentModel;

namespace CameraAssistantExtension.SystemOverview
{
    internal enum MachineType
    {
        [Description("Recording server")]
        RecordingServer,

        [Description("Connected client")]
        UserClient,

        [Description("Smart Client")]
        SmartClient,

        [Description("Management Server")]
        ManagementServer,

        [Description("This machine")]
        ThisMachine,

        [Description("Unknown type")]
        Unknown,

        [Description("XProtect server")]
        XProtectServer,
    }
}
