namespace Telvonex.Osc.Data
{
    /// <summary>
    /// The body format of a POST feature.
    /// </summary>
    public enum RequestPayload
    {
        JSON,
    }
}
