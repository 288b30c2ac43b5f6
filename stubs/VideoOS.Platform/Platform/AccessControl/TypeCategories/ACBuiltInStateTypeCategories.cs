// Stand-in for the VMS SDK (VideoOS.*): the state categories the VMS knows by itself. See the README.

namespace VideoOS.Platform.AccessControl.TypeCategories
{
    /// <summary>
    /// String constants of state categories; each value is the common prefix plus the constant's
    /// name.
    /// </summary>
    public static class ACBuiltInStateTypeCategories
    {
        public const string ServerStatusConnectionConnected = "VideoOS.AccessControl.StateCategory.ServerStatusConnectionConnected";
        public const string ServerStatusConnectionNotConnected = "VideoOS.AccessControl.StateCategory.ServerStatusConnectionNotConnected";
        public const string Warning = "VideoOS.AccessControl.StateCategory.Warning";
        public const string DoorStateOpen = "VideoOS.AccessControl.StateCategory.DoorStateOpen";
        public const string DoorStateClosed = "VideoOS.AccessControl.StateCategory.DoorStateClosed";
        public const string DoorStateLocked = "VideoOS.AccessControl.StateCategory.DoorStateLocked";
        public const string DoorStateUnlocked = "VideoOS.AccessControl.StateCategory.DoorStateUnlocked";
    }
}
