/*
 * Wraps the shared analytics tracker. Init sets up the factory from the user's settings and puts
 * release type and version properties on the tracker it yields. Instance starts as the factory's
 * tracker at first use of this class and is replaced by Init, so calls made before Init go to that
 * earlier tracker. TrackTaskResult acts as a task continuation callback that reports a fault or
 * runs a follow-up step and reports what that step throws. FindModel pulls a model token out of a
 * camera's display name.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Localization;
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Tracking
{
    [System.ComponentModel.Localizable(false)]
    class Tracker
    {
        /// <summary>
        /// Captures the token after "TELVONEX ", e.g. "TELVONEX Q1615 Lobby" gives "Q1615".
        /// </summary>
        private static Regex modelRegex = new Regex("TELVONEX ([^\\s]+)", RegexOptions.Compiled);

        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            // Picks one of two analytics ids: the first when the user's domain name starts with
            // the checked prefix or equals "CORPDOMAIN", the second otherwise.
            var analyticsId = System.Environment.UserDomainName.StartsWith("TELVONEX") || System.Environment.UserDomainName == "CORPDOMAIN" ? "<internal-analytics-id>" : "<analytics-id>";
            // Copies the user's usage-data opt-in to the factory before it is initialized.
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            TrackerFactory.Init(analyticsId, prefix, Settings.InstallationId, Assembly.GetExecutingAssembly(), WebRequest.GetSystemWebProxy());
            // Re-reads the factory's tracker after Init so later calls use it and not the instance
            // captured at first use of this class.
            Instance = TrackerFactory.Instance;

            Instance.SetProperty("ReleaseType", Settings.ReleaseType);
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion?.ToString());
        }

        /// <summary>
        /// A cancelled task is not faulted, so postAction still runs for it.
        /// </summary>
        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // For example, "load" becomes ": load", which gives "Task failed: load". Null adds
            // nothing, which gives plain "Task failed".
            description = description != null ? $": {description}" : string.Empty;
            if (continuationAction.IsFaulted)
            {
                // The task's Exception is an AggregateException. Only its first inner exception is
                // reported.
                Instance.TrackError($"Task failed{description}", continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    postAction();
                }
                catch (Exception ex)
                {
                    Instance.TrackError($"Task post action failed{description}", ex);
                }
            }
        }

        public static void TrackTaskResult<T>(Task<T> continuationAction, string description = null, Action<T> postAction = null)
        {
            description = description != null ? $": {description}" : string.Empty;
            if (continuationAction.IsFaulted)
            {
                Instance.TrackError($"Task failed{description}", continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    // On a cancelled task, reading Result throws, and that exception is reported
                    // here as a post-action failure.
                    postAction(continuationAction.Result);
                }
                catch (Exception ex)
                {
                    Instance.TrackError($"Task post action failed{description}", ex);
                }
            }
        }

        public static string FindModel(string cameraName)
        {
            // The match is case-sensitive and the token ends at the first whitespace. A null name
            // makes Match throw.
            Match modelMatch = modelRegex.Match(cameraName);

            if (modelMatch.Success)
            {
                return modelMatch.Groups[1].Value;
            }

            // Names without the prefix, e.g. "Lobby Cam", give an empty string.
            return string.Empty;
        }

        private static void EnableThrowOnError()
        {
            // Sets the flag on whichever tracker Instance holds at the time of the call, so a
            // later Init replaces that tracker.
            Instance.ThrowOnError = true;
        }
    }
}
