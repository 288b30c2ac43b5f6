/*
 * Builds the platform's access control configuration from systems, door controllers and doors
 * fetched from the secure entry service. StartFetchConfiguration cancels any running fetch,
 * creates a fresh token and starts FetchConfigurationAsync in the background. That method fetches
 * the three collections in sequence, raising progress events at 0, 0.25, 0.5 and 0.75. It then
 * builds the configuration, hands the initial door states to the state manager and raises the
 * finished configuration as a status event. Every failure raises an error status event, and
 * exceptions of unrecognized types are rethrown afterwards.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.EventServer.SecureEntry.Definitions;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using AcSystem = Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.System;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    [Localizable(false)]
    class SecureEntryConfigurationManager : ACConfigurationManager, IDisposable
    {
        /// <summary>
        /// Supplied by the caller and fed the initial door states after each successful fetch.
        /// </summary>
        private readonly SecureEntryStateManager stateManager;
        /// <summary>
        /// Id given to the server element; when no configuration is passed in, a random GUID is
        /// used, so it differs on every construction.
        /// </summary>
        private readonly string serverIdString;

        /// <summary>
        /// Serializes replacing and cancelling cancellationTokenSource between
        /// StartFetchConfiguration and CancelFetchConfiguration.
        /// </summary>
        private readonly object cancellationTokenSourceLock = new object();
        private CancellationTokenSource cancellationTokenSource = null;
        private bool disposedValue;

        public SecureEntryConfigurationManager(
            ACConfiguration acConfiguration,
            SecureEntryStateManager stateManager)
        {
            this.stateManager = stateManager;
            serverIdString = acConfiguration == null
                ? Guid.NewGuid().ToString()
                : acConfiguration.ACServer.Id;
        }

        /// <summary>
        /// Only logs; the applied configuration is neither stored nor inspected here.
        /// </summary>
        public override void ApplyConfiguration(ACConfiguration configuration)
        {
            Log.Info("Configuration applied.");
        }

        public override void CancelFetchConfiguration()
        {
            lock (cancellationTokenSourceLock)
            {
                // Cancels the fetch begun by the latest StartFetchConfiguration; does nothing if
                // no fetch has been started.
                cancellationTokenSource?.Cancel();
            }
        }

        public override void StartFetchConfiguration()
        {
            CancellationToken ct;

            lock (cancellationTokenSourceLock)
            {
                // The previous fetch is cancelled before its source is replaced, so only the
                // newest fetch holds a live token.
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Cancel();
                }

                cancellationTokenSource = new CancellationTokenSource();
                ct = cancellationTokenSource.Token;
            }

            // Not awaited: the method returns at once, and the fetch reports its outcome only
            // through status events.
            FetchConfigurationAsync(ct).Track(Tracker.Instance, "Fetch AC configuration");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call does nothing because disposedValue is set on the first call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (cancellationTokenSource != null)
                    {
                        cancellationTokenSource.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        // Methods

        /// <summary>
        ///     Fetches the config asynchronously
        /// </summary>
        /// <param name="ct"></param>
        /// <returns>Task</returns>
        private async Task FetchConfigurationAsync(CancellationToken ct)
        {
            try
            {
                // Each fetch gets its own collection service; the three requests run one after
                // another, each observing ct.
                ISecureEntryCollectionService collectionService = new SecureEntryCollectionService();

                UpdateStatus(0.0, "Connecting to system...");
                var fetchedSystems = await collectionService.FetchSystemsAsync(ct);

                UpdateStatus(0.25, "Retrieving door controllers...");
                var fetchedControllers = await collectionService.FetchDoorControllersAsync(ct);

                UpdateStatus(0.5, "Retrieving doors...");
                var fetchedDoors = await collectionService.FetchDoorsAsync(ct);

                UpdateStatus(0.75, "Creating configuration...");
                ACConfiguration configuration = CreateConfiguration(fetchedSystems, fetchedControllers, fetchedDoors);

                // Door states go to the state manager after the configuration is built and before
                // the configuration event is raised; ToList materializes them before the hand-off.
                var doorStates = fetchedDoors.Select(door => new DoorStateInfo(door.Id, door.DoorState.States, door.DoorState.TimestampUtc));
                stateManager.SetStates(doorStates.ToList());

                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(configuration));

                // Sends counts as metrics; with 3 controllers and 12 doors, the dictionary holds
                // DoorControllerCount 3.0 and DoorCount 12.0.
                Tracker.Instance.TrackEvent("Access Control System Info", null, new Dictionary<string, double>
                {
                    {"DoorControllerCount", fetchedControllers.Count() },
                    {"DoorCount", fetchedDoors.Count() }
                });
            }
            catch (Exception ex)
            {
                bool isExpected;
                // An error status event is raised for every exception; isExpected only decides
                // whether the exception also propagates out of the fetch task.
                HandleFetchError(ex, out isExpected);

                if (!isExpected)
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///     Handles a fetch error, setting isExpected to true if the error was expected.
        ///     An error is expected if we throw an exception, which can be if the data is invalid etc.
        ///     An error is not expected if we hit a NullReferenceException, which is not desirable.
        /// </summary>
        private void HandleFetchError(Exception ex, out bool isExpected)
        {
            string msg;

            // The not-available case gets its own message; both web socket exception types count
            // as expected, while anything else is unexpected and shares the generic update error
            // message.
            if (ex is SecureEntryWsNotAvailableException)
            {
                isExpected = true;
                msg = Properties.Resources.SecureEntryStopped;
            }
            else if (ex is SecureEntryWsException)
            {
                isExpected = true;
                msg = Properties.Resources.AcConfigUpdateError;
            }
            else
            {
                isExpected = false;
                msg = Properties.Resources.AcConfigUpdateError;
            }

            // The log records the raw exception message, while the status event carries only the
            // resource text.
            Log.Error("An error occurred when fetching AC configuration. " + ex.Message);
            var args = new ACFetchConfigurationStatusChangedEventArgs(msg);
            FireFetchConfigurationStatusChanged(args);
        }

        /// <summary>
        ///     Creates an ACConfiguration from the fetched config
        /// </summary>
        private VideoOS.Platform.AccessControl.Plugin.ACConfiguration CreateConfiguration(
            IEnumerable<AcSystem> fetchedSystems, IEnumerable<DoorController> fetchedControllers, IEnumerable<Door> fetchedDoors)
        {
            // Element order is fixed: server, system, event and state types first; then door
            // controller, door and access point types; then units for systems, controllers and
            // doors; then event and command types; the server element is appended last.
            List<ACElement> allElements = new List<ACElement>
            {
                ACElementTypes.ServerType,
                ACElementTypes.SystemType
            };

            allElements.AddRange(EventTypes.ServerEventTypes);
            allElements.AddRange(StateTypes.ServerStateTypes);
            allElements.AddRange(StateTypes.DoorStateTypes);

            // Event types that elements support
            ISecureEntryConstantsService constantService = new SecureEntryConstantsService();

            // Event types are split by SourceType so that door controller and door element types
            // each declare only the events from their own source; types with any other source
            // appear only in the full event type list added later.
            var doorControllerEvents = constantService.GetAllEventTypes()
                .Where(aet => aet.SourceType.Equals(SecureEntrySourceTypes.DoorController))
                .Select(aet => aet.Id);

            var doorEvents = constantService.GetAllEventTypes()
                .Where(aet => aet.SourceType.Equals(SecureEntrySourceTypes.Door))
                .Select(aet => aet.Id);

            // Command ids go only on the door type, and the command types are also passed per door
            // so each door's units are built against them.
            var commandTypes = constantService.GetAllCommandTypes();

            allElements.Add(ACElementTypes.CreateDoorControllerType(doorControllerEvents));
            allElements.Add(ACElementTypes.CreateDoorType(doorEvents, commandTypes.Select(c => c.Id)));
            // The access point type is declared with an empty event list.
            allElements.Add(ACElementTypes.CreateAccessPointType(new List<string>()));

            allElements.AddRange(AcConfigHelper.GetSecureEntrySystemsAsACUnits(fetchedSystems));
            allElements.AddRange(AcConfigHelper.GetSecureEntryDoorControllersAsACUnits(fetchedControllers));

            foreach(var door in fetchedDoors)
            {
                // One door can yield several elements, so each door's results are added as a
                // range.
                allElements.AddRange(AcConfigHelper.GetSecureEntryDoorElementsAsACUnits(door, commandTypes));
            }

            allElements.AddRange(AcConfigHelper.GetSecureEntryEventsAsACEventTypes(
                constantService.GetAllEventTypes(),
                constantService.GetAllEventCategories()));

            allElements.AddRange(AcConfigHelper.GetSecureEntryCommandsAsACCommandTypes(commandTypes));

            // Server is by convention always last
            allElements.Add(AcConfigHelper.CreateACServer(serverIdString));

            // The configuration is stamped with the current UTC time at creation.
            return VideoOS.Platform.AccessControl.Plugin.ACConfiguration
                .CreateACConfiguration(DateTime.UtcNow, allElements);
        }

        /// <summary>
        /// progress is a fraction where 0.0 is the start; in this class it is only called with 0.0,
        /// 0.25, 0.5 and 0.75, and the completed configuration event follows 0.75.
        /// </summary>
        private void UpdateStatus(double progress, string message)
        {
            var args = new ACFetchConfigurationStatusChangedEventArgs(progress, message);
            FireFetchConfigurationStatusChanged(args);
        }
    }
}
