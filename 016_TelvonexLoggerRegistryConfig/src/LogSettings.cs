namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// Where a log writer writes its file, and whether it writes at all.
    /// </summary>
    public class LogSettings
    {
        public LogSettings(string path, bool isEnable)
        {
            Path = path;
            IsEnable = isEnable;
        }

        public string Path { get; set; }

        public bool IsEnable { get; set; }
    }
}
