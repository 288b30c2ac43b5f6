using PelreTro.Properties;

namespace PelreTro.Client.Data
{
    /// <summary>
    /// Text forms of a mount: the stored one (the enum name, parsed back by the mount-type form)
    /// and the one shown to the user.
    /// </summary>
    public static class CameraMountDescription
    {
        public static string AsString(DeviceMount mount)
        {
            return mount.ToString();
        }

        public static string AsDisplayString(DeviceMount mount)
        {
            switch (mount)
            {
                case DeviceMount.Ceiling:
                    return Resources.MountCeiling;
                case DeviceMount.Wall:
                    return Resources.MountWall;
                case DeviceMount.Desk:
                    return Resources.MountDesk;
                default:
                    return mount.ToString();
            }
        }
    }
}
