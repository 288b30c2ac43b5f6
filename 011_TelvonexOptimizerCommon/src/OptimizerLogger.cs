using System;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// The plug-ins' log: written where the registry's "Optimizer" logging settings say, and errors
    /// also to the VMS's own log unless writeErrorsToVmsLog is false.
    /// </summary>
    public class OptimizerLogger : ILogWriter
    {
        private readonly RegistryLogWriter writer = new RegistryLogWriter("Optimizer", "Telvonex Optimizer");
        private readonly bool writeErrorsToVmsLog;

        public OptimizerLogger(bool writeErrorsToVmsLog = true)
        {
            this.writeErrorsToVmsLog = writeErrorsToVmsLog;
        }

        public string Name => writer.Name;

        public LogSettings Settings
        {
            get { return writer.Settings; }
            set { writer.Settings = value; }
        }

        public void Write(LogType type, string text)
        {
            Write(type, text, null);
        }

        public void Write(LogType type, string text, Exception exception)
        {
            writer.Write(type, text, exception);
            if (writeErrorsToVmsLog && type == LogType.Error)
            {
                EnvironmentManager.Instance.Log(true, Name, exception == null ? text : text + ": " + exception.Message);
            }
        }
    }
}
