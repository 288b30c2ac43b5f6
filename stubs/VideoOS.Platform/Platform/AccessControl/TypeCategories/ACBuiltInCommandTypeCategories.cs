// Stand-in for the VMS SDK (VideoOS.*): the command categories the VMS knows by itself. See the README.

namespace VideoOS.Platform.AccessControl.TypeCategories
{
    public static class ACBuiltInCommandTypeCategories
    {
        public const string AccessRequest = "VideoOS.AccessControl.CommandCategory.AccessRequest";
        public const string GrantAccess = "VideoOS.AccessControl.CommandCategory.GrantAccess";
    }
}
