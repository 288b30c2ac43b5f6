using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.TypeCategories;
using VideoOS.Platform.AccessControl.Plugin;

namespace Telvonex.EventServer.SecureEntry.Definitions
{
    /// <summary>
    /// Defines the server and door state types reported to the access control framework. Each
    /// property builds a new instance on every read, so callers never share or mutate one object.
    /// </summary>
    internal static class StateTypes
    {
        /// <summary>
        /// Shared by ServerDisconnected so a lost connection is both classed as not connected and
        /// raised as a warning.
        /// </summary>
        private static readonly string[] ServerDisconnectedCategories = new string[]
        {
                ACBuiltInStateTypeCategories.ServerStatusConnectionNotConnected,
                ACBuiltInStateTypeCategories.Warning
        };
        #region Server State Types

        /// <summary>
        /// State type that represents the state that the server is connected to a Door.
        /// </summary>
        public static ACStateType ServerConnected => new ACStateType(
            "SS_Connected",
            "Server connected",
            ACBuiltInIconKeys.ServerConnected,
            null,
            new[] { ACBuiltInStateTypeCategories.ServerStatusConnectionConnected });

        /// <summary>
        /// State type that represents the state that the server is disconnected from a Door.
        /// </summary>
        public static ACStateType ServerDisconnected => new ACStateType(
            "SS_Disconnected",
            "Server disconnected",
            ACBuiltInIconKeys.ServerDisconnected,
            null,
            ServerDisconnectedCategories);

        /// <summary>
        /// State types that represent server states.
        /// </summary>
        public static ACStateType[] ServerStateTypes => new[] { ServerConnected, ServerDisconnected };
        #endregion

        #region Door State Types (Supported by most Doors)
        /// <summary>
        /// State type that represents open doors.
        /// </summary>
        public static ACStateType DoorOpen => new ACStateType("Open", "Door open", ACBuiltInIconKeys.DoorOpen, null, new[] { ACBuiltInStateTypeCategories.DoorStateOpen });

        /// <summary>
        /// State type that represents closed doors.
        /// </summary>
        public static ACStateType DoorClosed => new ACStateType("Closed", "Door closed", ACBuiltInIconKeys.DoorClosed, null, new[] { ACBuiltInStateTypeCategories.DoorStateClosed });

        /// <summary>
        /// State type that represents locked doors.
        /// </summary>
        public static ACStateType DoorLocked => new ACStateType("Locked", "Door locked", ACBuiltInIconKeys.DoorClosedLocked, null, new[] { ACBuiltInStateTypeCategories.DoorStateLocked });

        /// <summary>
        /// State type that represents unlocked doors.
        /// </summary>
        public static ACStateType DoorUnlocked => new ACStateType("Unlocked", "Door unlocked", ACBuiltInIconKeys.DoorClosedUnlocked, null, new[] { ACBuiltInStateTypeCategories.DoorStateUnlocked });

        /// <summary>
        /// State type that represents doors with access.
        /// </summary>
        public static ACStateType DoorAccessed => new ACStateType("Access", "Door accessed", null);

        /// <summary>
        /// State type that represents doors in lockdown.
        /// </summary>
        public static ACStateType DoorLockedDown => new ACStateType("Lockeddown", "Door in lockdown", null);

        /// <summary>
        /// State type that represents doors that were forced open.
        /// </summary>
        public static ACStateType DoorForcedOpen => new ACStateType("Forced open", "Door forced open", null);

        /// <summary>
        /// State type that represents doors that have been been held open for a user-defined time.
        /// </summary>
        public static ACStateType DoorHeldOpen => new ACStateType("Held open", "Door open too long", null);
        /// <summary>
        /// State type that represents doors that could be interpreted as emergency events. Example: Manual trigger of the door sensor being held open.
        /// </summary>
        public static ACStateType DoorEmergency => new ACStateType("Emergency", "Emergency", null);
        /// <summary>
        /// State types for doors.
        /// </summary>
        public static ACStateType[] DoorStateTypes => new[]
        {
                DoorOpen,
                DoorClosed,
                DoorLocked,
                DoorUnlocked,
                DoorAccessed,
                DoorLockedDown,
                DoorForcedOpen,
                DoorHeldOpen,
                DoorEmergency
        };
        /// <summary>
        /// State types that represent door positions.
        /// </summary>
        public static ACStateType[] DoorPositionStates => new[] { DoorOpen, DoorClosed };

        /// <summary>
        /// State types that represent door locks.
        /// </summary>
        public static ACStateType[] DoorLockStates => new[] { DoorUnlocked, DoorLocked };
        #endregion
    }
}
