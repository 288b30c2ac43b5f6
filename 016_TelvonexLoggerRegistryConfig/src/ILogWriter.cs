using System;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// A sink for the entries written through <see cref="Log"/>.
    /// </summary>
    public interface ILogWriter
    {
        string Name { get; }

        LogSettings Settings { get; set; }

        void Write(LogType type, string text);

        void Write(LogType type, string text, Exception exception);
    }
}
