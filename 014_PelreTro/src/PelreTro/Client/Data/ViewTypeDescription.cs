namespace PelreTro.Client.Data
{
    /// <summary>
    /// The stored text of a view type: kept as the view item's CameraView property and handed to
    /// the dewarp engine's SetViewMode.
    /// </summary>
    public static class ViewTypeDescription
    {
        public static string AsString(ViewType viewType)
        {
            return viewType.ToString();
        }
    }
}
