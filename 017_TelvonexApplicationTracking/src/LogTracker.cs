/*
 * Implements ITracker by turning each call into one line of text and passing it to Log.Debug, so
 * tracking uses the process log's writer. Events, errors, exceptions and timed operations are
 * formatted first and then go through Record, which appends the tracker's global properties and
 * checks TrackerFactory.Enabled at the moment of each call. Properties are kept in a concurrent
 * dictionary, so SetProperty may run alongside recording.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// A tracker that records what it is given through <see cref="Log"/>, prefixed with its
    /// name and its global properties. It sends nothing over the network, and records nothing
    /// while <see cref="TrackerFactory.Enabled"/> is false.
    /// </summary>
    internal class LogTracker : ITracker
    {
        /// <summary>
        /// Global properties added to every line; CopyMe hands them to the copy, which gets its own
        /// dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> properties;
        private readonly string prefix;

        public LogTracker(string prefix, IDictionary<string, string> properties = null)
        {
            this.prefix = prefix;
            // The passed dictionary is copied, so later changes by the caller do not reach this
            // tracker.
            this.properties = new ConcurrentDictionary<string, string>(properties ?? new Dictionary<string, string>());
        }

        public bool ThrowOnError { get; set; }

        public void SetProperty(string name, string value)
        {
            // Setting an existing name overwrites its value; a null name throws.
            properties[name] = value;
        }

        public void TrackEvent(string eventName)
        {
            // Both nulls bind to the dictionary overload, because IDictionary is a better match
            // than object for the third argument, so the line is just "Event " followed by the
            // name.
            TrackEvent(eventName, null, null);
        }

        public void TrackEvent(string eventName, string propertyName, object propertyValue)
        {
            // The value is converted with the invariant culture, so 1.5 stays "1.5" in every
            // locale; a null propertyName throws when the dictionary is built.
            TrackEvent(eventName, new Dictionary<string, string> { { propertyName, Convert.ToString(propertyValue, CultureInfo.InvariantCulture) } }, null);
        }

        public void TrackEvent(string eventName, IDictionary<string, string> eventProperties, IDictionary<string, double> metrics = null)
        {
            Record(LogType.Info, "Event " + eventName + Describe(eventProperties, metrics), null);
        }

        public void TrackError(string error, Exception exception = null, string message = null, params object[] args)
        {
            if (message != null && args != null && args.Length > 0)
            {
                // Formatting happens only when arguments are given, so a message with literal
                // braces and no arguments is kept as it is.
                message = string.Format(CultureInfo.InvariantCulture, message, args);
            }

            // Example: TrackError("Save", null, "{0} failed", "file") records "Error Save: file
            // failed".
            Record(LogType.Error, "Error " + error + (message != null ? ": " + message : string.Empty), exception);
        }

        public void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            // Without a message, the exception's own message is used; with neither, the line reads
            // just "Exception ".
            Record(LogType.Error, "Exception " + (message ?? exception?.Message) + Describe(properties, metrics), exception);
        }

        public object StartMeasureOperation(string operationName)
        {
            // The handle pairs the name with a running stopwatch; StopMeasureOperation accepts
            // only that shape and ignores anything else.
            return new KeyValuePair<string, Stopwatch>(operationName, Stopwatch.StartNew());
        }

        public void StopMeasureOperation(object operation)
        {
            if (operation is KeyValuePair<string, Stopwatch> measure)
            {
                measure.Value.Stop();
                // Example: an operation named Load that ran 120 ms is recorded as "Operation Load
                // took 120 ms".
                Record(LogType.Info, $"Operation {measure.Key} took {measure.Value.ElapsedMilliseconds} ms", null);
            }
        }

        public ITracker CopyMe()
        {
            // The copy keeps the prefix, the ThrowOnError setting and a snapshot of the
            // properties; later SetProperty calls on either tracker do not affect the other.
            return new LogTracker(prefix, properties) { ThrowOnError = ThrowOnError };
        }

        private string Describe(IDictionary<string, string> eventProperties, IDictionary<string, double> metrics)
        {
            var values = (eventProperties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)
                .Concat((metrics ?? new Dictionary<string, double>()).Select(m => m.Key + "=" + m.Value.ToString(CultureInfo.InvariantCulture)))
                .ToList();
            // Example: properties {a=1} and metrics {t=2.5} give " {a=1, t=2.5}"; with neither,
            // nothing is appended.
            return values.Count == 0 ? string.Empty : " {" + string.Join(", ", values) + "}";
        }

        private void Record(LogType type, string text, Exception exception)
        {
            // Checked on every call, so switching Enabled off stops recording at once, and a
            // disabled tracker never throws.
            if (!TrackerFactory.Enabled)
            {
                return;
            }

            // Properties follow the text in the dictionary's enumeration order, as in "
            // [Application=App, InstallationId=x]".
            var global = properties.IsEmpty ? string.Empty : " [" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "]";
            try
            {
                if (exception == null)
                {
                    Log.Debug($"Tracker {prefix}: {text}{global}");
                }
                else
                {
                    Log.Debug($"Tracker {prefix}: {text}{global}", exception);
                }
            }
            catch (Exception)
            {
                // Only with ThrowOnError set does a failure reach the caller, and the bare throw
                // keeps its original stack trace.
                if (ThrowOnError)
                {
                    throw;
                }
            }
        }
    }
}
