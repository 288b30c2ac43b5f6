/*
 * Converts a raw service entry into a machine type and an IP, and builds a display name from the
 * two.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.SystemControl;

namespace CameraAssistantExtension.SystemOverview.Private;

[Localizable(false)]
internal class ServiceInfo
{
    internal ServiceInfo(Service service)
    {
        Type = GetMachineType(service.ServerType);
        Ip = service.Ip;
    }

    /// <summary>
    /// The Ip is appended in parentheses after a space only when it is non-empty; otherwise the
    /// name is the type's display string alone.
    /// </summary>
    public string Name => Type.AsDisplayString() + (string.IsNullOrEmpty(Ip) ? string.Empty : $" ({Ip})");

    internal MachineType Type { get; }

    internal string Ip { get; }

    /// <summary>
    /// Any server type code not listed here, null included, is treated as SmartClient.
    /// </summary>
    private MachineType GetMachineType(string serverType)
    {
        switch (serverType)
        {
            case "XPCO":
                return MachineType.ManagementServer;
            case "XPCORS":
                return MachineType.RecordingServer;
            case "XPE":
                return MachineType.XProtectServer;
            case "XP":
                return MachineType.Unknown;
            case "UserClient":
                return MachineType.UserClient;
            case "ThisMachine":
                return MachineType.ThisMachine;
            default:
                return MachineType.SmartClient;
        }
    }
}
