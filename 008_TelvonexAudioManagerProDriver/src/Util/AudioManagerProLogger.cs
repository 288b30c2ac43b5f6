/*
 * Log writer that sends each message to up to three sinks: the driver framework's Toolbox log
 * (only in driver mode, with a prefix), a registry-configured writer, and the EnvironmentManager
 * log. The registry writer and the driver flag are static, so every new instance changes how all
 * instances behave; the writer is created once unless reloadSettings asks for a new one. Name and
 * Settings pass through to the registry writer and fall back to empty or null when it could not be
 * created.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using Log = VideoOS.Platform.DriverFramework.Utilities.Toolbox.Log;

namespace Telvonex.AudioManagerProDriver.Util
{
    [Localizable(false)]
    class AudioManagerProLogger : ILogWriter
    {
        private static readonly string DriverLogPrefix = "AudioManagerProDriver: ";
        /// <summary>
        /// Shared by every instance and left null if creation fails, in which case the other sinks
        /// still receive messages.
        /// </summary>
        private static ILogWriter telvonexLogWriter;
        private static bool isDriverLogging;

        public AudioManagerProLogger(bool isDriver, bool reloadSettings = false)
        {
            // Overwrites the static flag, so the most recently constructed instance decides driver
            // mode for all of them.
            isDriverLogging = isDriver;
            if (telvonexLogWriter == null || reloadSettings)
            {
                try
                {
                    telvonexLogWriter = new RegistryLogWriter("AudioManagerProDriver", "TELVONEX Audio Manager Pro Driver");
                }
                catch (Exception ex)
                {
                    // Reports through this writer's own Write, which still reaches the driver log
                    // and EnvironmentManager while the registry writer is null.
                    Write(LogType.Error, "Error Telvonex logging", ex);
                }
            }
        }

        public string Name => telvonexLogWriter != null ? telvonexLogWriter.Name : string.Empty;

        public LogSettings Settings
        {
            get
            {
                return telvonexLogWriter?.Settings;
            }
            set
            {
                if (telvonexLogWriter != null)
                    telvonexLogWriter.Settings = value;
            }
        }

        public void Write(LogType type, string text)
        {
            if (isDriverLogging)
            {
                // The prefix is applied before every sink, so in driver mode the registry and
                // EnvironmentManager logs also show it.
                text = DriverLogPrefix + text;
                WriteMilestoneDriverLog(type, text);
            }

            telvonexLogWriter?.Write(type, text);
            // Severity collapses to error or not error for this sink.
            EnvironmentManager.Instance?.Log(type == LogType.Error, "TelvonexAudioManagerProDriver", text);
        }

        public void Write(LogType type, string text, Exception exception)
        {
            if (isDriverLogging)
            {
                text = DriverLogPrefix + text;
                // The driver log gets only the exception message, the registry writer gets the
                // exception object itself, and EnvironmentManager gets the message plus the stack
                // trace.
                WriteMilestoneDriverLog(type, text + " " + exception?.Message);
            }

            telvonexLogWriter?.Write(type, text, exception);

            if (exception != null)
                text = text + "\n" + exception.Message + "\n" + exception.StackTrace;

            EnvironmentManager.Instance?.Log(type == LogType.Error, "TelvonexAudioManagerProDriver", text);
        }

        private void WriteMilestoneDriverLog(LogType type, string text)
        {
            try
            {
                // for some reason we need to double-escape the chars for the JSON to be correct
                if (type == LogType.Error)
                    Log.LogError("AudioManagerProDriver", Regex.Unescape(text));
                else
                    Log.Trace(text);
            }
            catch (Exception e)
            {
                // On failure the original text is dropped and only the formatting error is traced.
                Log.Trace("Error formatting log message " + e.Message);
            }
        }
    }
}
