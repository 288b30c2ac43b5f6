/*
 * Converts Secure Entry protocol data into the VideoOS access control elements the plugin reports:
 * the server, systems, door controllers, doors with their sides, event types, command types and
 * custom categories. Units are linked into a tree by passing each item's parent id to the unit,
 * and every element gets a fixed type name such as "T_Door". Event and command categories are
 * mapped to XProtect built-in categories where possible: event categories by name suffix, command
 * categories by an exact switch. Most conversions use LINQ Select, so they run, and any exception
 * they throw appears, only when the result is enumerated.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.AccessControl.TypeCategories;
using System.Collections.Generic;
using System.Linq;
// Disable warning of missing documentation in this file since the method names literally describe what they should do.
// ReSharper disable once CheckNamespace
#pragma warning disable 1591

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal static class AcConfigHelper
    {
        public static ACServer CreateACServer(string id)
        {
            var TELVONEX_SECURE_ENTRY_SERVER = "TELVONEX Secure Entry server";
            var serverTypeName = "T_Server";

            return new ACServer(id, TELVONEX_SECURE_ENTRY_SERVER, ACBuiltInIconKeys.Server, null, serverTypeName);
        }

        public static IEnumerable<ACUnit> GetSecureEntrySystemsAsACUnits(IEnumerable<Protocol.Data.Collections.System> systems)
        {
            var systemTypeName = "T_System";

            // Every system unit gets the same display name from Definitions instead of a
            // per-system name, and no parent id.
            return systems.Select(s => new ACUnit(s.Id, OptimizerCommon.Definitions.TelvonexSecureEntrySystemName, ACBuiltInIconKeys.Server, null, systemTypeName, null));
        }

        public static IEnumerable<ACUnit> GetSecureEntryDoorControllersAsACUnits(IEnumerable<DoorController> doorControllers)
        {
            var doorControllerTypeName = "T_DoorController";

            return doorControllers.Select(dc => new ACUnit(dc.Id, dc.Name, ACBuiltInIconKeys.Controller, null, doorControllerTypeName, dc.ParentId));
        }

        public static IEnumerable<ACUnit> GetSecureEntryDoorElementsAsACUnits(Door door,
            IEnumerable<Command> availableCommands)
        {
            var resultList = new List<ACUnit>() { GetDoorAsACUnit(door, availableCommands) };
            // The door unit comes first, followed by one access point unit for each door side with
            // a non-empty id; sides without an id are dropped. Each side is named after its door,
            // so door "Main" with side "In" becomes "Main (In)", and it takes the door's id as its
            // parent.
            resultList.AddRange(door.DoorSides.Where(ds => !string.IsNullOrEmpty(ds.Id)).Select(ds => GetDoorSideAsACUnit(ds, door)));

            return resultList;
        }

        /// <summary>
        ///     Convert TELVONEX Secure Entry event types to XProtect event types.
        ///     Throws ArgumentException if Event type category doesn't exist in SE equivalent of <seealso cref="allEventCategories"/>.
        /// </summary>
        public static IEnumerable<ACEventType> GetSecureEntryEventsAsACEventTypes(IEnumerable<EventType> eventTypes, IEnumerable<EventCategory> allEventCategories)
        {
            return eventTypes.Select(eventType => new ACEventType(eventType.Id, eventType.Name, null, null, GetEventCategoryIdsForEventType(eventType.CategoryIds, allEventCategories)));
        }

        /// <summary>
        ///     Convert TELVONEX Secure Entry command types to XProtect command types.
        ///     Throws NotImplementedException ecountered a command category not supported in XProtect.
        /// </summary>
        public static IEnumerable<ACCommandType> GetSecureEntryCommandsAsACCommandTypes(IEnumerable<Command> commands)
        {
            return commands.Select(command => new ACCommandType(command.Id, command.Name, null, null, GetBuiltInCommandCategoriesFromSECategories(command.CategoryIds)));
        }

        /// <summary>
        /// Get TELVONEX Secure Entry event categories that are not part of XProtect built-in categories.
        /// </summary>
        public static IEnumerable<ACCategoryInfo> GetCustomACCategories(IEnumerable<EventCategory> eventCategories)
        {
            // A category counts as custom when no built-in event category ends with its name.
            // Custom categories are returned as event categories with their Secure Entry id and
            // name.
            return eventCategories.Where(ec => GetBuiltInEventCategoryIdFromSECategoryName(ec.Name) == null)
                .Select(ec => new ACCategoryInfo(ec.Id, ec.Name, ACCategoryInfo.ACTypes.Event));
        }

        private static ACUnit GetDoorAsACUnit(Door door, IEnumerable<Command> availableCommands)
        {
            var doorTypeName = "T_Door";
            // Disabled commands are the available commands the door does not list as supported:
            // with A, B and C available and only A supported, the door disables B and C. When
            // SupportedCommands is null, every available command is disabled. When
            // availableCommands is null, the result is null.
            var disabledCommands = door.SupportedCommands != null
                ? availableCommands?.Where(c => !door.SupportedCommands.Contains(c.Id)).Select(c => c.Id)
                : availableCommands?.Select(c => c.Id);

            return new ACUnit(door.Id, door.Name, ACBuiltInIconKeys.Door, null, doorTypeName, door.ParentId, disabledCommands);
        }

        private static ACUnit GetDoorSideAsACUnit(DoorSide doorSide, Door parentDoor)
        {
            var accessPointTypeName = "T_AccessPoint";

            return new ACUnit(doorSide.Id, $"{parentDoor.Name} ({doorSide.Name})", ACBuiltInIconKeys.AccessPoint, null, accessPointTypeName, parentDoor.Id);
        }

        private static List<string> GetEventCategoryIdsForEventType(IEnumerable<string> eventTypeCategoryIds, IEnumerable<EventCategory> allEventCategories)
        {
            var sanitizedIds = new List<string>();
            foreach (var eventTypeCategoryId in eventTypeCategoryIds)
            {
                // First throws InvalidOperationException when no category in allEventCategories
                // has this id, which stops the enumeration of the whole event type sequence.
                var correctCategory = allEventCategories.First(aec => aec.Id.Equals(eventTypeCategoryId));
                var seBuiltInCategory = GetBuiltInEventCategoryIdFromSECategoryName(correctCategory.Name);

                // Use correct id but built-in name if available since XProtect will override built-in names anyway.
                sanitizedIds.Add(seBuiltInCategory ?? correctCategory.Id);
            }

            return sanitizedIds;
        }

        private static string GetBuiltInEventCategoryIdFromSECategoryName(string categoryName)
        {
            var allBuiltInEventCategories = new List<string>()
            {
                ACBuiltInEventTypeCategories.AccessRequest,
                ACBuiltInEventTypeCategories.Alarm,
                ACBuiltInEventTypeCategories.CredentialHolderAccessDenied,
                ACBuiltInEventTypeCategories.CredentialHolderAccessGranted,
                ACBuiltInEventTypeCategories.Error,
                ACBuiltInEventTypeCategories.Ignore,
                ACBuiltInEventTypeCategories.Warning
            };

            // Returns the first built-in constant whose value ends with a dot plus the given name,
            // compared case-sensitively; a category named "Alarm" matches a constant ending in
            // ".Alarm". Null means there is no built-in match, and GetCustomACCategories treats
            // that as a custom category.
            return allBuiltInEventCategories.FirstOrDefault(bic => bic.EndsWith($".{categoryName}"));
        }

        private static IEnumerable<string> GetBuiltInCommandCategoriesFromSECategories(IEnumerable<string> commandCategories)
        {
            var mappedCommandCategories = new List<string>();
            // Null and empty category strings are skipped. Duplicates are kept, so a command
            // listing GrantAccess twice yields two entries.
            foreach (var c in commandCategories.Where(c => !string.IsNullOrEmpty(c)))
            {
                string mappedCategory = null;
                switch (c)
                {
                    case "AccessRequest":
                        mappedCategory = ACBuiltInCommandTypeCategories.AccessRequest;
                        break;
                    case "GrantAccess":
                        mappedCategory = ACBuiltInCommandTypeCategories.GrantAccess;
                        break;
                    // Any other non-empty category throws, so one unsupported category fails the
                    // whole command sequence when it is enumerated.
                    default:
                        // XProtect currently supports only these two built-in command categories, all others are to be defined by the plugin developer themselves.
                        throw new System.NotImplementedException("Not a built-in category in XProtect");
                }
                mappedCommandCategories.Add(mappedCategory);
            }

            return mappedCommandCategories;
        }
    }
}
