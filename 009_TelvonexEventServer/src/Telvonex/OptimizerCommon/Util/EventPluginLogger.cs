/*
 * Log writer that sends each entry both to a shared registry-configured writer and to the VMS
 * platform log. The registry writer is static and is created by the first instance whose
 * construction of it succeeds. Every member checks it for null and skips it when absent, so
 * platform logging keeps working when creating it failed.
 */
using System;
using System.Diagnostics;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Util
{
    [System.ComponentModel.Localizable(false)]
    internal class EventPluginLogger : ILogWriter
    {
        static ILogWriter telvonexLogWriter;

        public EventPluginLogger()
        {
            // A later instance retries creation only while the shared writer is still null.
            if (telvonexLogWriter == null)
            {
                try
                {
                    telvonexLogWriter = new RegistryLogWriter("MineNoEventServer", "TELVONEX Optimizer Event Server Plugins");
                }
                catch(Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Error Telvonex logging: " + ex.Message);
                    // The shared writer is still null here, so this error reaches only the
                    // platform log.
                    Write(LogType.Error, "Error Telvonex logging", ex);
                }
            }
        }

        public string Name
        {
            get
            {
                return (telvonexLogWriter == null ? string.Empty : telvonexLogWriter.Name);
            }
        }

        public LogSettings Settings
        {
            get
            {
                return telvonexLogWriter?.Settings;
            }
            set
            {
                if(telvonexLogWriter != null)
                    telvonexLogWriter.Settings = value;
            }
        }

        public void Write(LogType type, string text)
        {
            telvonexLogWriter?.Write(type, text);

            // Only LogType.Error is flagged as an error in the platform log; all other types go in
            // as non-errors.
            VideoOS.Platform.EnvironmentManager.Instance?.Log(type == LogType.Error, "MineNo", text);
        }

        public void Write(LogType type, string text, Exception exception)
        {
            telvonexLogWriter?.Write(type, text, exception);

            if(exception != null)
            {
                // The platform log call takes only text, so the exception's message and stack
                // trace are appended to it, while the registry writer receives the exception
                // object itself.
                text = text + "\n" + exception.Message + "\n" + exception.StackTrace;
            }

            VideoOS.Platform.EnvironmentManager.Instance?.Log(type == LogType.Error, "MineNo", text);

        }

    }
}
