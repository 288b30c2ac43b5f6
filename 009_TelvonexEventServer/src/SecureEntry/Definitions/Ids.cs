/*
 * String identifiers for the secure entry integration. They cover type ids for the server, system,
 * door controller, door and access point; state and event ids for the server connection; and door
 * state names, some of which contain spaces.
 */
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Definitions
{
	/// <summary>
	/// Tells localization tooling that these strings are identifiers and must not be translated.
	/// </summary>
	[Localizable(false)]
	internal static class Ids
    {
		public const string Server = "T_Server";
		public const string System = "T_System";
		public const string DoorController = "T_DoorController";
		public const string Door = "T_Door";
		public const string AccessPoint = "T_AccessPoint";

		// Secure entry (DAC) server
		public const string ServerConnectedState = "SS_Connected";
		public const string ServerDisconnectedState = "SS_Disconnected";
		public const string ServerConnectedEvent = "SE_Connected";
		public const string ServerDisconnectedEvent = "SE_Disconnected";

		// Door
		public const string DoorStateOpen = "Open";
		public const string DoorStateClosed = "Closed";
		public const string DoorStateLocked = "Locked";
		public const string DoorStateUnlocked = "Unlocked";
		public const string DoorStateAccessed = "Access";
		public const string DoorStateLockedDown = "Lockeddown";
		public const string DoorStateForcedOpen = "Forced open";
		public const string DoorStateHeldOpen = "Held open";
		public const string DoorStateEmergency = "Emergency";
	}
}
