/*
 * Stores and reloads DeviceDiagnosticsState through the object store base class. On load it
 * replaces a null timestamp map or a null ACAP install-state collection with an empty one, so
 * callers can read and add to both without null checks.
 */
using Telvonex.OptimizerCommon.Persistence;
using CameraAssistantExtension.OperatorControls.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    [Localizable(false)]
    internal class DeviceDiagnosticsStateService : MilestoneObjectStoreService<DeviceDiagnosticsState>
    {
        public DeviceDiagnosticsStateService()
            : base(
                  new Guid("F108FBE1-43FF-493D-A61E-CD3B79178247"),
                  false,
                  "DeviceDiagnosticsState")
        {
        }

        public override DeviceDiagnosticsState Load()
        {
            var state = base.Load();
            // Each member is checked on its own, so a loaded state that has one filled and the
            // other null keeps its existing data and only the missing one is created.
            if (state.DeviceTimestampMap == null)
            {
                state.DeviceTimestampMap = new Dictionary<string, DateTime>();
            }

            if (state.AcapInstallStates == null)
            {
                state.AcapInstallStates = new AcapInstallStateCollection();
            }
            return state;
        }
    }
}
