/*
 * Indexes a collection of machines by sequential ids in enumeration order and answers lookups of a
 * machine, its modules, sessions and services by that id. GetMachineData lists the assigned ids
 * with display names. Every id lookup throws KeyNotFoundException for an id that was not assigned.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using Telvonex.OptimizerCommon.SystemControl;

namespace CameraAssistantExtension.SystemOverview
{
    internal class MachineSystemHandler
    {
        private Dictionary<int, Machine> machineDictionary = new Dictionary<int, Machine>();

        public MachineSystemHandler(ICollection<Machine> machineCollection)
        {
            // Ids start at 1, so three machines get ids 1, 2 and 3.
            var id = 1;
            foreach (var machine in machineCollection)
            {
                machineDictionary.Add(id, machine);
                id++;
            }
        }

        public Machine GetMachine(int id)
        {
            return machineDictionary[id];
        }

        public List<Module> GetModules(int id)
        {
            var returnList = new List<Module>();
            // Module values are copied into a new list, so callers can change the list without
            // touching the machine.
            foreach (var module in machineDictionary[id].ModuleList)
            {
                returnList.Add(module.Value);
            }

            return returnList;
        }

        public List<Session> GetSessions(int id)
        {
            var returnList = new List<Session>();
            foreach (var session in machineDictionary[id].SessionList)
            {
                returnList.Add(session.Value);
            }

            return returnList;
        }

        internal List<MachineNameData> GetMachineData()
        {
            var returnList = new List<MachineNameData>();
            foreach (var machine in machineDictionary)
            {
                returnList.Add(new MachineNameData { MachineId = machine.Key, MachineName = machine.Value.DisplayName });
            }

            return returnList;
        }

        internal ConcurrentDictionary<string, Service> GetServices(int id)
        {
            // The machine's own dictionary is returned, not a copy, so changes made by either side
            // are seen by both.
            return machineDictionary[id].ServiceList;
        }
    }
}
