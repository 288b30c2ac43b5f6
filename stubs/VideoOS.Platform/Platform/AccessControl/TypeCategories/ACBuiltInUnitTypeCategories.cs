// Stand-in for the VMS SDK (VideoOS.*): the unit categories the VMS knows by itself (doors and access points get their own views). See the README.

namespace VideoOS.Platform.AccessControl.TypeCategories
{
    public static class ACBuiltInUnitTypeCategories
    {
        public const string Door = "VideoOS.AccessControl.UnitCategory.Door";
        public const string AccessPoint = "VideoOS.AccessControl.UnitCategory.AccessPoint";
    }
}
