namespace CameraAssistantExtension.EventHelper
{
    /// <summary>
    /// Values 1 and 2 combine bitwise into 3, so Active means both rising and falling.
    /// </summary>
    enum EventActiveStates
    {
        Inactive = 0,
        OnlyRising = 1,
        OnlyFalling = 2,
        Active = 3
    }
}
