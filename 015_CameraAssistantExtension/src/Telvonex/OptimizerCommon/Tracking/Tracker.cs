/*
 * Holds the process-wide ITracker and helpers built around it. Init replaces the initial instance
 * after it picks a tracker ID from the user's domain and applies the usage-data opt-in. It then
 * initialises the factory with the installation ID, the executing assembly and the system proxy,
 * and sets the release and version properties. The TrackTaskResult overloads suit task
 * continuations: they log a faulted task, or run a post action and log its failure. FindModel
 * pulls a model token out of a camera name.
 */
using Telvonex.ApplicationTracking;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Tracking
{
    [Localizable(false)]
    class Tracker
    {
        /// <summary>
        /// Starts as the factory's instance from before Init; Init reassigns it once the factory
        /// has been initialised.
        /// </summary>
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        /// <summary>
        /// Captures the first run of non-space characters after "TELVONEX ", e.g. "TELVONEX Q1615
        /// Cam" gives "Q1615".
        /// </summary>
        private static Regex modelRegex = new Regex(@"TELVONEX ([^\s]+)", RegexOptions.Compiled);
        public static void Init(string prefix, bool throwOnError = true)
        {
            //Use different tracker based on current domain
            var domain = Environment.UserDomainName;
            // A domain that starts with the product prefix, or that equals one named domain, gets
            // the internal tracker ID; every other domain gets the default one.
            var trackerGuid = domain.StartsWith("TELVONEX") || domain == "EXAMPLECORP" ? "<INTERNAL_TRACKER_ID>" : "<TRACKER_ID>";

            //TrackerFactory initialization
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            TrackerFactory.Init(trackerGuid, prefix, Settings.InstallationId, Assembly.GetExecutingAssembly(), System.Net.WebRequest.GetSystemWebProxy());

            Instance = TrackerFactory.Instance;

            //Populate global properties
            Instance.SetProperty("ReleaseType", Settings.ReleaseType);
            // Passes null when no current version is stored. A malformed stored version throws
            // from Settings.CurrentVersion here.
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion != null ? Settings.CurrentVersion.ToString() : null);
        }

        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // Example: "load" becomes ": load", giving "Task failed: load", while null leaves just
            // "Task failed".
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                // Logs the first exception inside the task's AggregateException.
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    postAction();
                }
                catch (Exception e)
                {
                    Instance.TrackError("Task post action failed" + description, e);
                }
            }
        }

        public static void TrackTaskResult<T>(Task<T> continuationAction, string description = null, Action<T> postAction = null)
        {
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    // On a cancelled task, Result throws, so the failure is logged as "Task post
                    // action failed".
                    postAction(continuationAction.Result);
                }
                catch (Exception e)
                {
                    Instance.TrackError("Task post action failed" + description, e);
                }
            }
        }

        public static string FindModel(string cameraName)
        {
            // Matches anywhere in the name, not only at the start. A null cameraName makes
            // Regex.Match throw.
            var match = modelRegex.Match(cameraName);
            if (match.Success == true)
            {
                return match.Groups[1].Value;
            }

            return String.Empty;
        }

        private static void EnableThrowOnError()
        {
            Instance.ThrowOnError = true;
        }
    }
}
