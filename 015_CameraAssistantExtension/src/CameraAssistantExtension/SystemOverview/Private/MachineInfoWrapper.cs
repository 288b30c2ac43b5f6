/*
 * Wraps a Machine record for display. It turns the record's keyed module, service and session
 * lists into plain value lists and works out from its services which machine roles it fills.
 * Services are converted before the roles are computed, because the role scan reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.SystemControl;

namespace CameraAssistantExtension.SystemOverview.Private;

internal class MachineInfoWrapper
{
    internal List<MachineType> MachineTypeList { get; private set; } = new();

    public MachineInfoWrapper(Machine machineInfo)
    {
        MachineData = machineInfo;
        // A null module list or session list leaves the matching property null.
        Modules = machineInfo.ModuleList?.Select(m => m.Value).ToList();
        SetupServices(machineInfo);
        Sessions = machineInfo.SessionList?.Select(m => m.Value).ToList();
        SetCorrectMachineType();
    }

    internal Machine MachineData { get; }
    internal bool IsRecordingServer { get; private set; }
    internal List<ServiceInfo> Services { get; private set; }
    internal List<Module> Modules { get; }
    internal List<Session> Sessions { get; }

    private void SetupServices(Machine machineInfo)
    {
        Services = [];
        foreach (var service in machineInfo.ServiceList)
        {
            Services.Add(new ServiceInfo(service.Value));
        }
    }

    private void SetCorrectMachineType()
    {
        // Each role is kept once, in first-seen order. Services of types RecordingServer,
        // RecordingServer and ManagementServer give those two roles and set IsRecordingServer.
        foreach (var srv in Services)
        {
            if (!MachineTypeList.Contains(srv.Type))
            {
                MachineTypeList.Add(srv.Type);
            }

            if (srv.Type.Equals(MachineType.RecordingServer))
            {
                IsRecordingServer = true;
            }
        }

        // A machine with no services at all gets UserClient as its only role.
        if (!MachineTypeList.Any())
        {
            MachineTypeList.Add(MachineType.UserClient);
        }
    }
}
