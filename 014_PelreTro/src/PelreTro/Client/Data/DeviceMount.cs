namespace PelreTro.Client.Data
{
    /// <summary>
    /// How the camera is mounted. The values are the indexes of the mount-type form's list
    /// (Ceiling, Wall, Desk).
    /// </summary>
    public enum DeviceMount
    {
        Ceiling = 0,
        Wall = 1,
        Desk = 2
    }
}
