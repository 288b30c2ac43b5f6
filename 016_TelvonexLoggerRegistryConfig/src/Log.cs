/*
 * Static front for logging: Init stores one ILogWriter, and every Debug, Info, Warn and Error
 * overload funnels into Write, which passes the entry on to that writer. Until Init runs, entries
 * and Settings assignments are ignored, and Settings reads as null. The format overloads apply
 * string.Format with the invariant culture, and only when arguments are given.
 */
using System;
using System.Globalization;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// The process-wide log. Entries go to the writer given to <see cref="Init(ILogWriter)"/>;
    /// before Init they are dropped.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Replaced whole by Init; Write copies it into a local, so a concurrent Init cannot swap
        /// it between the null check and the call.
        /// </summary>
        private static ILogWriter writer;

        public static void Init(string name, string displayName)
        {
            Init(new RegistryLogWriter(name, displayName));
        }

        /// <summary>
        /// Calling Init again replaces the writer, and passing null turns logging off.
        /// </summary>
        public static void Init(ILogWriter logWriter)
        {
            writer = logWriter;
        }

        public static LogSettings Settings
        {
            get => writer?.Settings;
            set
            {
                if (writer != null)
                {
                    writer.Settings = value;
                }
            }
        }

        public static void Debug(string text) => Write(LogType.Debug, text, null);

        public static void Debug(string text, Exception exception) => Write(LogType.Debug, text, exception);

        public static void Debug(string format, params object[] args) => Write(LogType.Debug, Format(format, args), null);

        public static void Info(string text) => Write(LogType.Info, text, null);

        public static void Info(string text, Exception exception) => Write(LogType.Info, text, exception);

        public static void Info(string format, params object[] args) => Write(LogType.Info, Format(format, args), null);

        public static void Warn(string text) => Write(LogType.Warn, text, null);

        public static void Warn(string text, Exception exception) => Write(LogType.Warn, text, exception);

        public static void Warn(string format, params object[] args) => Write(LogType.Warn, Format(format, args), null);

        public static void Error(string text) => Write(LogType.Error, text, null);

        public static void Error(string text, Exception exception) => Write(LogType.Error, text, exception);

        public static void Error(string format, params object[] args) => Write(LogType.Error, Format(format, args), null);

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is returned unformatted, so a literal such as "{id}" is
            // not read as a format item.
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(LogType type, string text, Exception exception)
        {
            var current = writer;
            if (current == null)
            {
                return;
            }

            try
            {
                // The writer overload is picked by whether an exception is present, so writers
                // never get a null exception in the three-argument form.
                if (exception == null)
                {
                    current.Write(type, text);
                }
                else
                {
                    current.Write(type, text, exception);
                }
            }
            catch (Exception)
            {
                // A failing log sink must not break its caller.
            }
        }
    }
}
