/*
 * Reports the state of the first event-type module found on any machine the system manager lists.
 * It requests the machine list, then checks the connection count, whether a module was found, and
 * its version, in that order. A messaging failure becomes Error.
 */
using Telvonex.OptimizerCommon;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal enum EventPluginStatus
    {
        NotDetected,
        UpToDate,
        Outdated,
        Incompatible,
        Error
    }

    internal interface IEventPluginVersionService
    {
        Task<EventPluginStatus> GetStatusAsync();
    }

    internal class EventPluginVersionService : IEventPluginVersionService
    {
        private readonly Version firstSafeVersion = new Version(4, 0, 12, 1);

        public async Task<EventPluginStatus> GetStatusAsync()
        {
            try
            {
                var machines = await SystemManager.Instance.RequestMachineListAsync(TimeSpan.FromSeconds(5));
                // Only the first Event module across all machines counts; with no match
                // FirstOrDefault yields a default pair whose Value is null, which the NotDetected
                // check relies on.
                var eventPlugin = machines.SelectMany(m => m.ModuleList).FirstOrDefault(m => m.Value?.Type == ModuleType.Event).Value;

                // Checked before the null test, so with no connection the result is Error even
                // when no module was found.
                if (SystemManager.Instance.ConnectionCount == 0)
                    return EventPluginStatus.Error;

                if (eventPlugin == null)
                    return EventPluginStatus.NotDetected;

                if (eventPlugin.Version < firstSafeVersion)
                    return EventPluginStatus.Incompatible;

                if (eventPlugin.Version < Settings.CurrentVersion)
                    return EventPluginStatus.Outdated;

                return EventPluginStatus.UpToDate;
            }
            catch (MIPException e)
            {
                Log.Error("Messaging error when requesting machine list", e);
                return EventPluginStatus.Error;
            }
        }

    }

}
