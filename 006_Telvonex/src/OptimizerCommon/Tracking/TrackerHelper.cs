/*
 * Sets up the shared usage tracker and provides helpers that report task outcomes and pull a model
 * token out of a camera name. Init picks a configuration from the Windows user domain, copies the
 * usage-data setting onto TrackerFactory, resolves the system web proxy once, and then initialises
 * the factory and returns its instance. AddGlobalProperties stamps release type and version on a
 * tracker. The TrackTaskResult overloads inspect a finished task and send a fault, or an exception
 * thrown by the follow-up action, to the tracker instead of letting it escape.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;

namespace Telvonex.OptimizerCommon.Tracking {
    [Localizable(false)]
    public class TrackerHelper {
        private const string ConnectionStringDev = "InstrumentationKey=<dev-instrumentation-key>;IngestionEndpoint=https://northeurope-4.in.applicationinsights.azure.com/;LiveEndpoint=https://northeurope.livediagnostics.monitor.azure.com/;ApplicationId=<dev-application-id>";
        private const string ConnectionStringProd = "InstrumentationKey=<prod-instrumentation-key>;IngestionEndpoint=https://northeurope-3.in.applicationinsights.azure.com/;LiveEndpoint=https://northeurope.livediagnostics.monitor.azure.com/;ApplicationId=<prod-application-id>";
        /// <summary>
        /// Captures the first run of non-whitespace after the uppercase prefix and a space, so
        /// "TELVONEX Q12 Lobby" yields "Q12"; matching is case-sensitive.
        /// </summary>
        private static Regex modelRegex = new Regex(@"TELVONEX ([^\s]+)", RegexOptions.Compiled);
        /// <summary>
        /// Resolved on the first Init and reused by every later call.
        /// </summary>
        private static IWebProxy webProxy = null;

        public static ITracker Init(string prefix) {
            var userDomainName = Environment.UserDomainName;
            // Domains that start with the first name, or equal the second exactly, get the
            // development configuration; every other domain gets production.
            TrackerConfiguration configuration = userDomainName.StartsWith("EXAMPLECORP") || userDomainName == "EXAMPLEGLOBAL"
                ? new TrackerConfiguration(ConnectionStringDev)
                : new TrackerConfiguration(ConnectionStringProd);

            // Reapplied on each Init, so a changed setting takes effect at the next
            // initialisation.
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            if (webProxy == null)
                webProxy = System.Net.WebRequest.GetSystemWebProxy();
            // Passes the assembly that called Init, not this helper's own assembly.
            TrackerFactory.Init(configuration, prefix, Settings.InstallationId, Assembly.GetCallingAssembly(), webProxy);
            return TrackerFactory.Instance;
        }

        public static void Configure(ITracker tracker, bool throwOnError) {
        }

        public static void AddGlobalProperties(ITracker tracker) {
            tracker.SetProperty("ReleaseType", Settings.ReleaseType);
            // When no version is known the property is set to null rather than throwing.
            tracker.SetProperty("OptimizerVersion", Settings.CurrentVersion == null ? null : Settings.CurrentVersion.ToString());
        }

        public static void TrackTaskResult(ITracker tracker, Task continuationAction, string description = null, Action postAction = null) {
            // A description becomes a suffix, so "load" gives "Task failed: load"; without one the
            // messages stay bare.
            description = description != null ? ": " + description : string.Empty;
            // Only the first inner exception of the aggregate is reported; a cancelled task is not
            // faulted, so it still reaches postAction.
            if (continuationAction.IsFaulted) {
                tracker.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            } else if(postAction != null) {
                try {
                    postAction.Invoke();
                } catch(Exception e) {
                    tracker.TrackError("Task post action failed" + description, e);
                }
            }
        }

        public static void TrackTaskResult<T>(ITracker tracker, Task<T> continuationAction, string description = null, Action<T> postAction = null) {
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted) {
                tracker.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            } else if(postAction != null) {
                try {
                    // For a cancelled task, reading Result throws, and the catch below reports
                    // that as a post-action failure.
                    postAction.Invoke(continuationAction.Result);
                } catch(Exception e) {
                    tracker.TrackError("Task post action failed" + description, e);
                }
            }
        }

        public static string FindModel(string cameraName) {
            // A null cameraName makes Match throw; a name without the prefix returns an empty
            // string, never null.
            var match = modelRegex.Match(cameraName);
            if (match.Success) {
                return match.Groups[1].Value;
            } else {
                return string.Empty;
            }
        }

        private static void EnableThrowOnError(ITracker tracker) {
            tracker.ThrowOnError = true;
        }
    }
}
