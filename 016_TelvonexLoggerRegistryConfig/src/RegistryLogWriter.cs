/*
 * Settings are read from the current user's registry once, in the constructor; later registry
 * changes take effect only through a new writer or by assigning Settings. Each Write formats one
 * timestamped line, adds the exception text on the lines after it, and appends the result to the
 * file under a lock, creating the folder first.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// Writes log entries to a file. The file and whether it is written are read from the
    /// registry key HKEY_CURRENT_USER\Software\Telvonex Communications\Logging\{name}: the string
    /// value "Path" and the DWORD value "Enabled". Without that key the file lies under the common
    /// application data folder and nothing is written.
    /// </summary>
    public class RegistryLogWriter : ILogWriter
    {
        public const string RegistryPath = @"Software\Telvonex Communications\Logging\";

        /// <summary>
        /// Serialises appends from threads that share this writer; other writers or processes using
        /// the same file are not covered by it.
        /// </summary>
        private readonly object fileLock = new object();

        public RegistryLogWriter(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
            Settings = ReadSettings(name);
        }

        public string Name { get; }

        public string DisplayName { get; }

        public LogSettings Settings { get; set; }

        public void Write(LogType type, string text)
        {
            Write(type, text, null);
        }

        public void Write(LogType type, string text, Exception exception)
        {
            // Read once, so swapping Settings in the middle of a call cannot mix two
            // configurations.
            var settings = Settings;
            if (settings == null || !settings.IsEnable || string.IsNullOrEmpty(settings.Path))
            {
                return;
            }

            // Uses local time to the millisecond and the level in upper case, such as [WARN] for
            // LogType.Warn.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{type.ToString().ToUpperInvariant()}] {text}";
            if (exception != null)
            {
                // The exception's ToString adds its type, message and stack trace below the line.
                line += Environment.NewLine + exception;
            }

            lock (fileLock)
            {
                var directory = System.IO.Path.GetDirectoryName(settings.Path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // An IO failure here is thrown to the caller; when called through Log, it is
                // swallowed there.
                File.AppendAllText(settings.Path, line + Environment.NewLine);
            }
        }

        private static LogSettings ReadSettings(string name)
        {
            var defaultPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Telvonex Communications", "Logs", name + ".log");

            using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath + name))
            {
                if (key == null)
                {
                    return new LogSettings(defaultPath, false);
                }

                // A Path value that is missing, empty or not a string falls back to the default
                // file.
                var path = key.GetValue("Path") as string;
                var enabled = key.GetValue("Enabled");
                return new LogSettings(
                    string.IsNullOrEmpty(path) ? defaultPath : path,
                    enabled != null && Convert.ToInt32(enabled) != 0);
            }
        }
    }
}
