// Stand-in for the VMS SDK (VideoOS.*): the keys of the icons the VMS draws for access-control elements and states. See the README.

namespace VideoOS.Platform.AccessControl
{
    public static class ACBuiltInIconKeys
    {
        public const string Server = "Server";
        public const string ServerConnected = "ServerConnected";
        public const string ServerDisconnected = "ServerDisconnected";
        public const string Controller = "Controller";
        public const string Door = "Door";
        public const string DoorOpen = "DoorOpen";
        public const string DoorClosed = "DoorClosed";
        public const string DoorOpenLocked = "DoorOpenLocked";
        public const string DoorOpenUnlocked = "DoorOpenUnlocked";
        public const string DoorClosedLocked = "DoorClosedLocked";
        public const string DoorClosedUnlocked = "DoorClosedUnlocked";
        public const string DoorUnknown = "DoorUnknown";
        public const string AccessPoint = "AccessPoint";
    }
}
