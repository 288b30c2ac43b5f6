// Stand-in for the VMS SDK (VideoOS.*): the event categories the VMS knows by itself (ids ending in the category name). See the README.

namespace VideoOS.Platform.AccessControl.TypeCategories
{
    public static class ACBuiltInEventTypeCategories
    {
        public const string AccessRequest = "VideoOS.AccessControl.EventCategory.AccessRequest";
        public const string Alarm = "VideoOS.AccessControl.EventCategory.Alarm";
        public const string CredentialHolderAccessDenied = "VideoOS.AccessControl.EventCategory.CredentialHolderAccessDenied";
        public const string CredentialHolderAccessGranted = "VideoOS.AccessControl.EventCategory.CredentialHolderAccessGranted";
        public const string Error = "VideoOS.AccessControl.EventCategory.Error";
        public const string Ignore = "VideoOS.AccessControl.EventCategory.Ignore";
        public const string Warning = "VideoOS.AccessControl.EventCategory.Warning";
    }
}
