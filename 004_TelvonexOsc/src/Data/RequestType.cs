namespace Telvonex.Osc.Data
{
    /// <summary>
    /// How a feature's request is sent.
    /// </summary>
    public enum RequestType
    {
        GET,
        POST,
        JSONRPC,
    }
}
