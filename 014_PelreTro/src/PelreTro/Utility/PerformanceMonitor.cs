/*
 * Samples total CPU, available memory and the CPU of the "Client" process through Windows
 * performance counters, and writes a throttled summary to the log. Init creates the counters only
 * when logging is enabled, and Measure does nothing until Init has succeeded, so Init must come
 * first and Measure is meant to be called again and again. A line is logged at most hourly, or
 * every 5 seconds while total CPU is above 85 percent; overload lines go out as warnings and the
 * rest as debug. Dispose releases whichever counters exist.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PelreTro.Utility
{
    internal class PerformanceMonitor : IDisposable
    {
        private PerformanceCounter processorTimePerformanceCounter;
        private PerformanceCounter applicationProcessorTimePerformanceCounter;
        private PerformanceCounter availableMemoryKBPerformanceCounter;

        private float criticalProcessorTimeLimit = 85;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first successful Measure always logs.
        /// </summary>
        private DateTime lastMeasurement;
        private TimeSpan normalLogInterval = TimeSpan.FromMinutes(60);
        private TimeSpan criticalLogInterval = TimeSpan.FromSeconds(5);
        private bool logClientProcess = true;

        public void Dispose()
        {
            processorTimePerformanceCounter?.Dispose();
            applicationProcessorTimePerformanceCounter?.Dispose();
            availableMemoryKBPerformanceCounter?.Dispose();
        }

        public void Init()
        {
            if (!Log.Settings.IsEnable)
            {
                return;
            }

            try
            {
                processorTimePerformanceCounter = CreatePerformanceCounter("Processor", "% Processor Time", "_Total");
                availableMemoryKBPerformanceCounter = CreatePerformanceCounter("Memory", "Available kbytes", "");
                applicationProcessorTimePerformanceCounter = CreatePerformanceCounter("Process", "% Processor Time", "Client");
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to initiate system monitor. " + ex.Message);
                // All three are nulled together, so Measure only has to check one field.
                processorTimePerformanceCounter = null;
                applicationProcessorTimePerformanceCounter = null;
                availableMemoryKBPerformanceCounter = null;
            }
        }

        public void Measure()
        {
            if (processorTimePerformanceCounter == null)
            {
                return;
            }

            try
            {
                float currentProcessorTime = processorTimePerformanceCounter.NextValue();
                // The counter reports kilobytes, and dividing by 1000 gives the approximate
                // megabytes shown in the message.
                float currentAvailableKMemory = availableMemoryKBPerformanceCounter.NextValue() / 1000;
                // The value -1 marks "not measured" and shows up as "-1 %" in the log.
                float currentClientCpu = -1;
                try
                {
                    if (logClientProcess && PerformanceCounterCategory.InstanceExists("Client", "Process"))
                    {
                        // A process's processor time adds up across cores and can pass 100, so 200
                        // on 8 cores becomes 25 percent of the machine.
                        currentClientCpu = applicationProcessorTimePerformanceCounter.NextValue() / Environment.ProcessorCount;
                    }
                }
                catch (Win32Exception e)
                {
                    // This one error turns client sampling off for the lifetime of this instance;
                    // any other Win32 error is logged and retried on the next call.
                    if (e.Message == "The requested resource is in use")
                    {
                        logClientProcess = false;
                    }
                    else
                    {
                        Log.Error("Failed to log client process performance", e);
                    }
                }

                TimeSpan timeSinceLastMeasurement = DateTime.Now - lastMeasurement;
                bool cpuLimitReached = (currentProcessorTime > criticalProcessorTimeLimit);

                // Logs when an hour has passed, or when CPU is over the limit and at least 5
                // seconds have passed. For example, 10 seconds after the last log at 90 percent
                // CPU it logs; at 50 percent CPU it returns.
                if ((timeSinceLastMeasurement < normalLogInterval) && !(cpuLimitReached && (timeSinceLastMeasurement >= criticalLogInterval)))
                {
                    return;
                }

                // Updated only when a line is written, so the intervals count from the last log
                // entry, not from the last sample.
                lastMeasurement = DateTime.Now;

                var logMessage = $"ProcessorTime: {currentProcessorTime:0} % " +
                    (cpuLimitReached ? "[CPU overloaded] " : "") +
                    $"Application: {currentClientCpu:0} %) " +
                    $"AvailableMemory: {currentAvailableKMemory:0} MB";

                // Trigger an error report once per normal interval if CPU time limit is exceeded
                if (cpuLimitReached)
                {
                    Log.Warn(logMessage);
                }
                else
                {
                    Log.Debug(logMessage);
                }
            }
            catch (Exception e)
            {
                //Avoid spamming the log
                lastMeasurement = DateTime.Now;
                Log.Error("Failed to log performance metrics", e);
            }
        }

        private PerformanceCounter CreatePerformanceCounter(string categoryName, string counterName, string instanceName)
        {
            PerformanceCounter result;
            try
            {
                // The catch clauses below only rethrow, so these exceptions reach Init, which
                // disables monitoring.
                result = new PerformanceCounter(categoryName, counterName, instanceName, readOnly: true);
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (FormatException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }

            // Rate counters such as "% Processor Time" return 0 on their first read, so an initial
            // NextValue makes the next Measure return a real value.
            if (PerformanceCounterCategory.InstanceExists(instanceName, categoryName))
            {
                result.NextValue();
            }
            return result;
        }
    }
}
