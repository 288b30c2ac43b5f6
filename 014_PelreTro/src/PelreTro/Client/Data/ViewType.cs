namespace PelreTro.Client.Data
{
    /// <summary>
    /// The dewarped views the view item offers.
    /// </summary>
    public enum ViewType
    {
        Normal,
        NormalOverview,
        Quad,
        Panorama
    }
}
