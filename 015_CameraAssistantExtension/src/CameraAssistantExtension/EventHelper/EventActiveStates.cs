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
        Active = 3,

        // Names the device event view model uses: Primary for an event without a pair, Secondary
        // for a pair of which only one side (rising or falling) is used.
        PrimaryInactive = Inactive,
        PrimaryActive = Active,
        SecondaryActive = OnlyRising,
        SecondaryInactive = OnlyFalling
    }
}
