/*
 * Builds the access-control type descriptors for the Secure Entry server, the system, door
 * controllers, doors and access points, each as a new ACServerType or ACUnitType on every call.
 * The server and door types take their state ids from StateTypes, and the server also takes its
 * event ids from EventTypes.ServerEventTypes. Controller, door and access point types take their
 * event ids from the caller, and doors also take their command ids.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.AccessControl.TypeCategories;

namespace Telvonex.EventServer.SecureEntry.Definitions
{
    [System.ComponentModel.Localizable(false)]
    class ACElementTypes
    {
        /// <summary>
        /// A new descriptor is built on each read. An empty list sits where the door type receives
        /// its command ids, and the server's event ids come from the connected and disconnected
        /// server events.
        /// </summary>
        public static ACServerType ServerType
        {
            get
            {
                return new ACServerType(
                    "T_Server",
                    "Secure Entry server",
                    ACBuiltInIconKeys.Server,
                    null,
                    null,
                    StateTypes.ServerStateTypes.Select(s => s.Id),
                    new List<string>(),
                    EventTypes.ServerEventTypes.Select(t => t.Id)
                );
            }
        }
        /// <summary>
        /// The system type carries no categories, state ids, command ids or event ids; all of those
        /// arguments are null.
        /// </summary>
        public static ACUnitType SystemType
        {
            get
            {
                return new ACUnitType(
                    "T_System",
                    "Secure Entry system",
                    ACBuiltInIconKeys.Server,
                    null,
                    null,
                    null,
                    null,
                    null
                );
            }
        }

        /// <summary>
        /// Only the event ids are set here. The controller gets no category, states or commands.
        /// </summary>
        public static ACUnitType CreateDoorControllerType(IEnumerable<string> eventTypeIds)
        {
            return new ACUnitType(
                "T_DoorController",
                "Door Controller",
                ACBuiltInIconKeys.Controller,
                null,
                null,
                null,
                null,
                eventTypeIds
            );
        }

        /// <summary>
        /// This is the only type here with both state ids and command ids. It is tagged with the
        /// built-in Door category.
        /// </summary>
        public static ACUnitType CreateDoorType(IEnumerable<string> eventTypeIds, IEnumerable<string> availableCommandIds)
        {
            return new ACUnitType(
                "T_Door",
                "Door",
                ACBuiltInIconKeys.Door,
                null,
                new []{ACBuiltInUnitTypeCategories.Door},
                StateTypes.DoorStateTypes.Select(s => s.Id),
                availableCommandIds,
                eventTypeIds
            );
        }

        /// <summary>
        /// Tagged with the built-in AccessPoint category. It has no states or commands, only the
        /// event ids the caller passes in.
        /// </summary>
        public static ACUnitType CreateAccessPointType(IEnumerable<string> eventTypeIds)
        {
            return new ACUnitType(
                "T_AccessPoint",
                "Access Point",
                ACBuiltInIconKeys.AccessPoint,
                null,
                new []{ACBuiltInUnitTypeCategories.AccessPoint},
                null,
                null,
                eventTypeIds
            );
        }
    }
}
