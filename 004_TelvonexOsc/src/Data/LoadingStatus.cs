namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Where the polling of a toggle-state parameter's current state stands.
    /// </summary>
    public enum LoadingStatus
    {
        Loading,
        Refreshing,
        Ok,
        Error,
    }
}
