namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// The level of one log entry.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
