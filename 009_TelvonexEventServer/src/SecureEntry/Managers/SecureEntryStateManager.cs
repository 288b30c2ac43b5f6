/*
 * Keeps the latest known state of each door in memory and serves it to the access-control
 * platform. SetStates, fed by the event manager, stores each incoming door state unless a newer
 * one is already cached, then raises the accepted ones as ACState changes. GetStates answers from
 * the same cache and reports an empty state for unknown doors. Each ACState carries the ids of the
 * matching door state types and a built-in icon key chosen from lock and position state.
 */
using Telvonex.EventServer.SecureEntry.Definitions;
using Telvonex.EventServer.SecureEntry.Protocol;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    internal class SecureEntryStateManager : ACStateManager
    {
        /// <summary>
        /// Keyed by DoorId, holding only the entry with the latest timestamp received for each
        /// door.
        /// </summary>
        private readonly ConcurrentDictionary<string, DoorStateInfo> cachedStates = new ConcurrentDictionary<string, DoorStateInfo>();

        public override IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds)
        {
            var states = new List<ACState>();

            foreach (var instanceId in operationableInstanceIds)
            {
                if (cachedStates.TryGetValue(instanceId, out var doorStateInfo))
                {
                    states.Add(GetACStateFromDoorStateInfo(doorStateInfo));
                }
                else
                {
                    // A door with nothing cached yet is still reported, with no states and no
                    // icon.
                    states.Add(new ACState(instanceId, new List<string>(), null, null));
                }
            }

            return states;
        }

        public void SetStates(List<DoorStateInfo> doorStateInfos)
        {
            var acStates = new List<ACState>();
            // Entries are handled in order, so two entries for the same door in one batch leave
            // the later one only if its timestamp is not older than the first.
            foreach (var doorStateInfo in doorStateInfos)
            {
                if (GetIsIncomingDoorStateValid(doorStateInfo))
                {
                    _ = cachedStates.AddOrUpdate(doorStateInfo.DoorId, doorStateInfo, (key, value) => doorStateInfo);
                    acStates.Add(GetACStateFromDoorStateInfo(doorStateInfo));
                }
            }

            // Raised even when nothing was accepted, with an empty list.
            FireStatesChanged(acStates);
        }

        public List<DoorStateInfo> GetAllStates()
        {
            // A snapshot of the values; later updates do not change the returned list.
            return cachedStates.Values.ToList();
        }

        private ACState GetACStateFromDoorStateInfo(DoorStateInfo doorStateInfo)
        {
            var doorStates = GetACStateTypesFromDoorStateInfo(doorStateInfo);

            return new ACState(doorStateInfo.DoorId, doorStates.Select(stateType => stateType.Id), GetIconByACStateTypes(doorStates), null);
        }

        /// <summary>
        /// Get a collection of ACStateTypes that are contained in the DoorStateInfo object based upon the DoorStates. 
        /// The DoorStates of the DoorStateInfo object is the ACStateType.Id value.
        /// </summary>
        /// <param name="doorStateInfo"></param>
        /// <returns></returns>
        private List<ACStateType> GetACStateTypesFromDoorStateInfo(DoorStateInfo doorStateInfo)
        {
            if (!doorStateInfo.DoorStates.Any()) { return new List<ACStateType>(); }
            // Ids that match no entry in StateTypes.DoorStateTypes are dropped, and the result
            // follows the order of DoorStateTypes, not of the incoming ids.
            return StateTypes.DoorStateTypes.Where(ds => doorStateInfo.DoorStates.Contains(ds.Id)).ToList();
        }

        private string GetIconByACStateTypes(IEnumerable<ACStateType> acStateTypes)
        {
            // DoorOpen is consulted below only when some position state is present; without one
            // the open or closed variant cannot be told apart.
            var isPositionState = ContainsStates(acStateTypes, StateTypes.DoorPositionStates);

            // Accessed or unlocked wins over locked, so a door reporting both DoorUnlocked and
            // DoorLocked gets an unlocked icon; with no position state it falls back to the closed
            // variant.
            if (acStateTypes.Contains(StateTypes.DoorAccessed) || acStateTypes.Contains(StateTypes.DoorUnlocked))
            {
                return (isPositionState) ?
                    (acStateTypes.Contains(StateTypes.DoorOpen)) ? ACBuiltInIconKeys.DoorOpenUnlocked : ACBuiltInIconKeys.DoorClosedUnlocked
                    : ACBuiltInIconKeys.DoorClosedUnlocked;
            }

            if (acStateTypes.Contains(StateTypes.DoorLocked))
            {
                return (isPositionState) ?
                    (acStateTypes.Contains(StateTypes.DoorOpen)) ? ACBuiltInIconKeys.DoorOpenLocked : ACBuiltInIconKeys.DoorClosedLocked
                    : ACBuiltInIconKeys.DoorClosedLocked;
            }

            // Neither lock state: only a position state gives an icon, otherwise DoorUnknown.
            return (isPositionState) ?
                (acStateTypes.Contains(StateTypes.DoorOpen)) ? ACBuiltInIconKeys.DoorOpen : ACBuiltInIconKeys.DoorClosed
                : ACBuiltInIconKeys.DoorUnknown;
        }

        /// <summary>
        /// By default true when any checked type is present; containsAll requires every one of
        /// them.
        /// </summary>
        private bool ContainsStates(IEnumerable<ACStateType> acStateTypesList, IEnumerable<ACStateType> acStateTypesToCheckFor, bool containsAll = false)
        {
            if (!containsAll)
            {
                return acStateTypesToCheckFor.Any(st => acStateTypesList.Contains(st));
            }
            else
            {
                return acStateTypesToCheckFor.All(st => acStateTypesList.Contains(st));
            }
        }

        private bool GetIsIncomingDoorStateValid(DoorStateInfo doorStateInfo)
        {
            if (cachedStates.TryGetValue(doorStateInfo.DoorId, out var existingState))
            {
                // Equal timestamps are accepted, so a repeat of the same moment replaces the
                // cached entry; for example a cached state at 5 seconds keeps its place when one
                // at 3 seconds arrives.
                return doorStateInfo.TimestampUtc >= existingState.TimestampUtc;
            }
            return true;
        }
    }
}
