/*
 * Keeps a shared cache of each device's status and enabled flag, keyed by object ID, and raises
 * DeviceStateChange whenever an entry changes. Two event listeners feed the cache: server event
 * indications give incremental updates, and responses to a current-state request replace the whole
 * picture. The GetStates methods first make sure the listeners exist, send a request when one is
 * needed, and wait for its response through pendingQueryCompletion before reading the cache. A
 * timeout or failed send marks a retry for the next call, event listener reconnection forces a
 * refresh, and Close tears down the singleton.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using ItemState = VideoOS.Platform.Messaging.ItemState;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Provides device online/offline state notifications
    /// </summary>
    [Localizable(false)]
    public class DeviceStateService : IDeviceStateService
    {
        /// <summary>
        /// Event raised when the online/offline state of a device changes
        /// </summary>
        public event EventHandler<DeviceStateChangeEventArgs> DeviceStateChange;

        /// <summary>
        /// Event raised when the connection to the event server is lost or re-established
        /// </summary>
        public event EventHandler<ConnectionStatusChangeEventArgs> ConnectionStatusChange;

        /// <summary>
        /// Message texts that TryCreateCachedDeviceState maps to cache changes; any other text
        /// leaves the cache untouched.
        /// </summary>
        private const string VmsStateResponding = "Responding";
        private const string VmsStateNotResponding = "Not Responding";
        private const string VmsStateEnabled = "Enabled";
        private const string VmsStateDisabled = "Disabled";
        private const string VmsStateCommunicationStopped = "Communication Stopped";
        private const string VmsStateUnknown = "Unknown";

        /// <summary>
        /// Wait after the event listener reconnects before the forced full refresh starts.
        /// </summary>
        private static readonly TimeSpan ReconnectionDelay = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Guards creation and teardown of the singleton; Close takes it before queryLock, and that
        /// lock order must be kept.
        /// </summary>
        private static readonly object InstanceLock = new object();
        private static DeviceStateService instance;
        /// <summary>
        /// Static and never reset, not even by Close, so only the first Unknown message seen by the
        /// type reaches the tracker.
        /// </summary>
        private static bool isVmsStateUnknownTracked;

        /// <summary>
        /// How long RefreshStatesIfNeededAsync waits for a current-state response before throwing
        /// TimeoutException.
        /// </summary>
        private readonly TimeSpan queryTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Keyed by device object ID; Guid.Empty is never stored because TryUpdateStateCache
        /// rejects it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CachedDeviceState> deviceStateCache;
        /// <summary>
        /// Guards pendingQueryCompletion, queryRefreshNeeded and listener recreation in Initialize.
        /// </summary>
        private readonly object queryLock;

        /// <summary>
        /// Non-null while a current-state request is outstanding, and every caller waiting for that
        /// request awaits this one task. CompletePendingQuery completes it, Close cancels it and
        /// RetireTimedOutQuery drops it.
        /// </summary>
        private TaskCompletionSource<bool> pendingQueryCompletion;
        /// <summary>
        /// Until the first GetStates call has finished waiting, full-refresh updates fill the cache
        /// without raising DeviceStateChange. Incremental events raise it regardless.
        /// </summary>
        private bool initialCacheUpdateCompleted;
        /// <summary>
        /// Set after a failed send or a timeout, so the next call sends a new request even though
        /// the listeners are connected.
        /// </summary>
        private bool queryRefreshNeeded;
        /// <summary>
        /// Volatile because StartQuery reads it without holding queryLock.
        /// </summary>
        private volatile bool isClosed;
        private EventListener newEventsListener;
        private EventListener provideCurrentStateListener;

        private DeviceStateService()
        {
            deviceStateCache = new ConcurrentDictionary<Guid, CachedDeviceState>();
            queryLock = new object();
        }

        /// <summary>
        /// Gets the singleton instance of the <see cref="DeviceStateService"/>
        /// </summary>
        public static IDeviceStateService Instance
        {
            get
            {
                // After Close, the next access creates a fresh instance with an empty cache.
                lock (InstanceLock)
                {
                    if (instance == null)
                    {
                        instance = new DeviceStateService();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Closes the service
        /// </summary>
        public static void Close()
        {
            lock (InstanceLock)
            {
                // With no instance there is nothing to close; the early return also skips the
                // debug log.
                var stateQueryLock = instance?.queryLock;
                if (stateQueryLock == null) { return; }
                lock (stateQueryLock)
                {
                    if (instance != null)
                    {
                        // The pending task is detached and isClosed set under queryLock. A
                        // concurrent refresh then either sees isClosed and returns, or is already
                        // waiting on the task canceled here, in which case its await throws
                        // TaskCanceledException out of GetStatesAsync.
                        var pendingCompletion = instance.pendingQueryCompletion;
                        instance.pendingQueryCompletion = null;
                        instance.Unregister();
                        instance.isClosed = true;
                        pendingCompletion?.TrySetCanceled();
                        instance = null;
                    }
                }
            }

            Log.Debug("DeviceStateService closed");
        }

        /// <summary>
        /// Gets the online/offline state of a list of devices
        /// </summary>
        /// <param name="devices">List of devices. Null entries are ignored.</param>
        /// <param name="ct">Optional async token</param>
        /// <returns>A list of DeviceStates, containing an entry per device passed in.</returns>
        public async Task<System.Collections.Generic.List<DeviceState>> GetStatesAsync(System.Collections.Generic.IList<Device> devices, CancellationToken ct = default)
        {
            // Null throws; an empty list returns at once without touching the listeners or setting
            // initialCacheUpdateCompleted.
            _ = devices ?? throw new ArgumentNullException(nameof(devices));
            if (devices.Count == 0) { return new System.Collections.Generic.List<DeviceState>(); }

            try
            {
                // A request is sent only when the listeners were recreated or an earlier query
                // failed or timed out; otherwise the cache is read as it is. A timeout is only
                // tracked and the possibly stale cache is still returned, while cancellation and
                // other exceptions propagate.
                await RefreshStatesIfNeededAsync(forceRefresh: false, ct: ct).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                Tracker.Instance.TrackError("Device Status Refresh Timeout", ex);
            }
            finally
            {
                // Runs on every outcome, including cancellation, so full-refresh responses raise
                // change events from now on.
                initialCacheUpdateCompleted = true;
            }

            // Builds one entry per non-null device from the cache as it stands now.
            return CreateDeviceStates(devices);
        }

        /// <summary>
        /// Gets the online/offline state of a list of devices
        /// </summary>
        /// <param name="devices">List of devices. Null entries are ignored.</param>
        /// <returns>A list of DeviceStates, containing an entry per device passed in.</returns>
        public System.Collections.Generic.List<DeviceState> GetStates(System.Collections.Generic.IList<Device> devices)
            => GetStatesAsync(devices).ConfigureAwait(false).GetAwaiter().GetResult();

        /// <summary>
        /// Same flow as GetStatesAsync, but the cache is looked up by each FQID's ObjectId
        /// directly.
        /// </summary>
        public async Task<System.Collections.Generic.List<FqidState>> GetStatesForFqidsAsync(System.Collections.Generic.IList<FQID> fqids, CancellationToken ct = default)
        {
            _ = fqids ?? throw new ArgumentNullException(nameof(fqids));
            if (fqids.Count == 0)
            {
                return new System.Collections.Generic.List<FqidState>();
            }
            try
            {
                await RefreshStatesIfNeededAsync(forceRefresh: false, ct: ct).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                Tracker.Instance.TrackError("Device Status Refresh Timeout", ex);
            }
            finally
            {
                initialCacheUpdateCompleted = true;
            }

            return CreateFqidStates(fqids);
        }

        /// <summary>
        /// Blocks the calling thread until the async version finishes, with no cancellation, so it
        /// can wait the full 30-second timeout.
        /// </summary>
        public System.Collections.Generic.List<FqidState> GetStatesForFqids(System.Collections.Generic.IList<FQID> fqids)
            => GetStatesForFqidsAsync(fqids).ConfigureAwait(false).GetAwaiter().GetResult();

        /// <summary>
        /// Called under queryLock on every refresh attempt. While the event listener is connected,
        /// nothing changes and false is returned. Otherwise both listeners are torn down and
        /// recreated, and true tells the caller to send a fresh request. A listener that exists but
        /// is disconnected is therefore replaced on each call.
        /// </summary>
        private bool Initialize()
        {
            if (newEventsListener?.IsConnected == true) { return false; }

            Unregister();
            Register();
            Log.Debug("DeviceStateService initialized");
            return true;
        }

        private void Register()
        {
            // Each Create is paired with a Release of the same message ID in Unregister.
            newEventsListener = EventListener.Create("Server.NewEventsIndication");
            newEventsListener.OnNewEvent += NewEventsListener_OnNewEvent;

            provideCurrentStateListener = EventListener.Create("MessageCommunication.ProvideCurrentStateResponse");
            provideCurrentStateListener.OnNewEvent += ProvideCurrentStateListener_OnNewEvent;
            
            // Only the event listener's connection state is watched; the current-state listener is
            // always recreated together with it.
            newEventsListener.OnConnectedStateChanged += NewEventsListener_OnConnectedStateChanged;
        }

        private void Unregister()
        {
            // Skips a listener that was never created; handlers are detached before the message ID
            // is released.
            if (newEventsListener != null)
            {
                newEventsListener.OnNewEvent -= NewEventsListener_OnNewEvent;
                newEventsListener.OnConnectedStateChanged -= NewEventsListener_OnConnectedStateChanged;
                newEventsListener = null;
                EventListener.Release("Server.NewEventsIndication");
            }

            if (provideCurrentStateListener != null)
            {
                provideCurrentStateListener.OnNewEvent -= ProvideCurrentStateListener_OnNewEvent;
                provideCurrentStateListener = null;
                EventListener.Release("MessageCommunication.ProvideCurrentStateResponse");
            }
        }

        /// <summary>
        /// Decides under queryLock whether to send a request, join one already outstanding, or
        /// return at once, then waits outside the lock. For example, the first call finds no
        /// pending task and recreated listeners, so it creates a task and sends the request. A
        /// concurrent second call finds that task incomplete and only waits on it. A later call
        /// with connected listeners, a completed task and no refresh flag returns without waiting.
        /// </summary>
        private async Task RefreshStatesIfNeededAsync(bool forceRefresh, CancellationToken ct)
        {
            var shouldStartQuery = false;
            TaskCompletionSource<bool> queryCompletion;
            lock (queryLock)
            {
                // After Close no request is sent, and callers read whatever the old cache holds.
                if (isClosed) { return; }

                var listenersRecreated = Initialize();
                if (pendingQueryCompletion == null || pendingQueryCompletion.Task.IsCompleted)
                {
                    if (forceRefresh || listenersRecreated || queryRefreshNeeded)
                    {
                        pendingQueryCompletion = new TaskCompletionSource<bool>();
                        queryRefreshNeeded = false;
                        shouldStartQuery = true;
                    }
                    else
                    {
                        return;
                    }
                }

                queryCompletion = pendingQueryCompletion;
            }

            // The request is sent after leaving the lock; StartQuery's failure path takes
            // queryLock again itself.
            if (shouldStartQuery) { StartQuery(); }

            // Races the response against the 30-second timeout and against cancellation of ct;
            // with the default token the cancellation task never finishes.
            var pendingTask = queryCompletion.Task;
            var delayTask = Task.Delay(queryTimeout);
            var cancellationTask = Task.Delay(Timeout.InfiniteTimeSpan, ct);
            var finishedTask = await Task.WhenAny(pendingTask, delayTask, cancellationTask).ConfigureAwait(false);
            if (finishedTask == pendingTask)
            {
                // Awaiting again surfaces a cancellation from Close as TaskCanceledException.
                await pendingTask.ConfigureAwait(false);
            }
            else if (finishedTask == cancellationTask)
            {
                throw new OperationCanceledException(ct);
            }
            else
            {
                // Drops the timed-out task and marks a refresh, so the next call sends a new
                // request instead of joining the stale one.
                RetireTimedOutQuery(queryCompletion);
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Sends the current-state request to the master site's server. The answer arrives later
        /// through ProvideCurrentStateListener_OnNewEvent, which completes the pending task.
        /// </summary>
        private void StartQuery()
        {
            if (isClosed) { return; }

            try
            {
                var item = new Message("MessageCommunication.ProvideCurrentStateRequest");
                MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId)
                    .TransmitMessage(item, null, null, null);
            }
            catch (Exception ex)
            {
                // On failure the query is marked for retry and the pending task is completed, so
                // waiters return at once with the existing cache instead of waiting for the
                // timeout. MIPException is swallowed here; any other exception propagates through
                // RefreshStatesIfNeededAsync to the caller.
                Log.Error("Failed to query all device status. " + ex.Message);
                MarkQueryForRefresh();
                CompletePendingQuery();
                if (!(ex is MIPException)) { throw; }
            }
        }

        private void MarkQueryForRefresh()
        {
            lock (queryLock)
            {
                queryRefreshNeeded = true;
            }
        }

        private void RetireTimedOutQuery(TaskCompletionSource<bool> timedOutQueryCompletion)
        {
            lock (queryLock)
            {
                // A newer query may already have replaced the timed-out one; that newer task is
                // left alone.
                if (ReferenceEquals(pendingQueryCompletion, timedOutQueryCompletion))
                {
                    pendingQueryCompletion = null;
                }
                queryRefreshNeeded = true;
            }
        }

        /// <summary>
        /// Does nothing when no query is pending. The task is detached under the lock but completed
        /// outside it, so continuations that TrySetResult runs inline do not run under queryLock.
        /// </summary>
        private void CompletePendingQuery()
        {
            TaskCompletionSource<bool> completion;
            lock (queryLock)
            {
                completion = pendingQueryCompletion;
                pendingQueryCompletion = null;
            }
            completion?.TrySetResult(true);
        }

        /// <summary>
        /// Accepts only a non-empty object ID of one of the seven listed kinds; anything else,
        /// including a null FQID, is skipped by both listeners.
        /// </summary>
        private bool IsSupportedKind(FQID fqid)
        {
            if (fqid == null || fqid.ObjectId == Guid.Empty) { return false; }

            return fqid.Kind == Kind.Hardware ||
                   fqid.Kind == Kind.Camera ||
                   fqid.Kind == Kind.Microphone ||
                   fqid.Kind == Kind.Speaker ||
                   fqid.Kind == Kind.Metadata ||
                   fqid.Kind == Kind.InputEvent ||
                   fqid.Kind == Kind.Output;
        }

        /// <summary>
        /// Devices whose ID cannot be read or that are not cached yet get Undefined, reported as
        /// Unknown status and disabled, because IsDisabled is the inverse of IsEnabled.
        /// </summary>
        private System.Collections.Generic.List<DeviceState> CreateDeviceStates(System.Collections.Generic.IList<Device> devices)
        {
            var deviceStates = new System.Collections.Generic.List<DeviceState>();
            foreach (var device in devices.Where(d => d != null))
            {
                var deviceId = GetDeviceObjectId(device);
                deviceStateCache.TryGetValue(deviceId, out var cachedState);
                cachedState = cachedState ?? CachedDeviceState.Undefined;
                deviceStates.Add(new DeviceState(device, cachedState.Status, !cachedState.IsEnabled));
            }

            return deviceStates;
        }

        private System.Collections.Generic.List<FqidState> CreateFqidStates(System.Collections.Generic.IList<FQID> fqids)
        {
            var fqidStates = new System.Collections.Generic.List<FqidState>();
            foreach (var fqid in fqids.Where(f => f != null))
            {
                // FQIDs are not filtered by kind here; the lookup is by ObjectId alone.
                deviceStateCache.TryGetValue(fqid.ObjectId, out var cachedState);
                cachedState = cachedState ?? CachedDeviceState.Undefined;
                fqidStates.Add(new FqidState(fqid, cachedState.Status, !cachedState.IsEnabled));
            }

            return fqidStates;
        }

        /// <summary>
        /// Compare-and-swap loop: read the current entry, derive the new one, and write it only if
        /// the entry still holds the value that was read. If another thread changed it in between,
        /// TryAdd or TryUpdate fails and the loop derives again from the newer value. Returns false
        /// without writing when the message is not mapped or the result is equal to the current
        /// state, so unchanged states raise no event.
        /// </summary>
        private bool TryUpdateStateCache(Guid objectId, string message, bool isFullRefresh, out CachedDeviceState updatedState)
        {
            // Callers pass only IDs accepted by IsSupportedKind, which excludes Guid.Empty.
            if (objectId == Guid.Empty) { throw new ArgumentException(nameof(objectId)); }

            CachedDeviceState currentState;
            CachedDeviceState newDeviceState;
            bool updateCacheSuccess;
            do
            {
                deviceStateCache.TryGetValue(objectId, out currentState);
                if (!TryCreateCachedDeviceState(message, currentState, isFullRefresh, out newDeviceState))
                {
                    updatedState = null;
                    return false;
                }
                if (newDeviceState.Equals(currentState)) // Filters state changes (if current state equals the old state)
                {
                    updatedState = null;
                    return false;
                }

                // TryUpdate compares values through CachedDeviceState.Equals, so an equal state
                // written concurrently still counts as a match.
                updateCacheSuccess = currentState == null
                    ? deviceStateCache.TryAdd(objectId, newDeviceState)
                    : deviceStateCache.TryUpdate(objectId, newDeviceState, currentState);

            } while (!updateCacheSuccess);

            updatedState = newDeviceState;
            return true;
        }

        /// <summary>
        /// Maps a message to a new status and enabled flag, where null means keep the current
        /// value. Returns false for Unknown and for unlisted messages.
        /// </summary>
        private bool TryCreateCachedDeviceState(string message, CachedDeviceState currentState, bool isFullRefresh, out CachedDeviceState cachedDeviceState)
        {
            DeviceStatus? newStatus = null;
            bool? newIsEnabled = null;

            switch (message)
            {
                case VmsStateResponding:
                    newStatus = DeviceStatus.OK;
                    newIsEnabled = true;
                    break;

                case VmsStateNotResponding:
                    newStatus = DeviceStatus.NotResponding;
                    newIsEnabled = true;
                    break;

                // Honoured only in a full refresh. In incremental events both values stay null, so
                // the current state is copied and no change is reported. For an uncached device
                // the copy is Undefined, which is stored and reported.
                case VmsStateCommunicationStopped:
                    if (!isFullRefresh) { break; }
                    newStatus = DeviceStatus.NotResponding;
                    newIsEnabled = true;
                    break;

                // Enabled and Disabled change only the flag; for example, a cached (NotResponding,
                // false) plus Enabled becomes (NotResponding, true).
                case VmsStateEnabled:
                    newStatus = null;
                    newIsEnabled = true;
                    break;

                case VmsStateDisabled:
                    newStatus = null;
                    newIsEnabled = false;
                    break;

                // Unknown leaves the cache as it is and returns false.
                case VmsStateUnknown:
                    // do not modify the current state for now, but track the event for further analysis
                    if (!isVmsStateUnknownTracked)
                    {
                        isVmsStateUnknownTracked = true;
                        Tracker.Instance.TrackEvent("VmsStateUnknown Message Received", "CurrentState", $"Status:{currentState?.Status}/IsEnabled:{currentState?.IsEnabled}");
                    }
                    cachedDeviceState = null;
                    return false;

                default:
                    cachedDeviceState = null;
                    return false;
            }

            // Fallback order is the message's value, then the cached value, then Undefined's. For
            // example, Disabled on an uncached device gives (Unknown, false).
            var status = newStatus ?? currentState?.Status ?? CachedDeviceState.Undefined.Status;
            var isEnabled = newIsEnabled ?? currentState?.IsEnabled ?? CachedDeviceState.Undefined.IsEnabled;
            cachedDeviceState = new CachedDeviceState(status, isEnabled);
            return true;
        }

        /// <summary>
        /// Reads the object ID from the Id property of the ConfigurationItem held in UserData. Any
        /// other UserData, a missing property or an unparsable value gives Guid.Empty, which never
        /// matches a cache entry.
        /// </summary>
        private Guid GetDeviceObjectId(Device device)
        {
            if (device?.UserData is ConfigurationItem item &&
                item.Properties != null &&
                item.Properties.FirstOrDefault(p => p.Key == "Id") is Property idProperty &&
                Guid.TryParse(idProperty.Value, out var objectId))
            {
                return objectId;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Applies incremental updates from server events. Unlike the full refresh, changes here
        /// raise DeviceStateChange even before the first GetStates call has finished. Exceptions
        /// are logged and not rethrown.
        /// </summary>
        private void NewEventsListener_OnNewEvent(object sender, NewMessageEventArgs e)
        {
            try
            {
                int errorCount = 0;

                if (e?.Message?.MessageId == "Server.NewEventsIndication")
                {
                    // NewEventsIndication sends both normal collections as well as
                    // Observable<List<BaseEvent>> collections, so we check for
                    // possible event types.
                    var events = (e.Message?.Data as Collection<BaseEvent>)?.Select(i => i.EventHeader)
                                 ?? (e.Message?.Data as System.Collections.Generic.IEnumerable<BaseEvent>)?.Select(i => i.EventHeader);

                    if (events == null)
                    {
                        // The expected collections are empty, or the format of NewEventsIndication has changed in the MIP SDK.
                        Log.Error($"DeviceStateService - Unexpected format of NewEventsIndication. " +
                                  $"Data is of type {e.Message.Data?.GetType()}");
                        return;
                    }

                    // Headers without a source are skipped. Each accepted event goes through the
                    // same change filter as a full refresh, with isFullRefresh false.
                    foreach (var item in events.Where(h => h?.Source != null))
                    {
                        if (IsSupportedKind(item.Source.FQID))
                        {
                            Guid deviceObjectId = item.Source.FQID.ObjectId;
                            if (TryUpdateStateCache(deviceObjectId, item.Message, isFullRefresh: false, out var updatedState))
                            {
                                SafeRaiseDeviceStateChange(deviceObjectId, updatedState, ref errorCount);
                            }
                        }
                    }
                    // Subscriber failures are counted over the whole batch and logged once here.
                    if (errorCount > 0) { Log.Error($"DeviceStateService - {errorCount} subscriber calls failed"); }
                }
            }
            catch (Exception ex)
            {
                Log.Error("DeviceStateService - failed to handle NewEvent message. " + ex.Message);
            }
        }

        /// <summary>
        /// Treats a current-state response as a full snapshot. Listed entries update the cache with
        /// isFullRefresh true, and cached devices missing from the response are reset to Undefined.
        /// Events are raised only once initialCacheUpdateCompleted is set, so the first load fills
        /// the cache quietly.
        /// </summary>
        private void ProvideCurrentStateListener_OnNewEvent(object sender, NewMessageEventArgs e)
        {
            try
            {
                int updateCount = 0, errorCount = 0;
                // Snapshot taken before applying the response, so removal detection compares
                // against the cache as it was when the response arrived.
                var previousStates = new System.Collections.Generic.Dictionary<Guid, CachedDeviceState>(deviceStateCache);
                var receivedStateIds = new System.Collections.Generic.HashSet<Guid>();

                // Data of any other type changes nothing, but the pending query is still completed
                // in finally.
                if (e.Message.Data is Collection<ItemState> collection)
                {
                    foreach (var itemState in collection)
                    {
                        if (IsSupportedKind(itemState.FQID))
                        {
                            Guid deviceObjectId = itemState.FQID.ObjectId;
                            receivedStateIds.Add(deviceObjectId);
                            if (TryUpdateStateCache(deviceObjectId, itemState.State, true, out var updatedState))
                            {
                                updateCount++;
                                if (initialCacheUpdateCompleted) // Normal update while running
                                {
                                    SafeRaiseDeviceStateChange(deviceObjectId, updatedState, ref errorCount);
                                }
                            }
                        }
                    }

                    // Handle removed devices
                    foreach (var previousState in previousStates)
                    {
                        var deviceObjectId = previousState.Key;
                        var previousCachedState = previousState.Value;
                        // Example: the cache holds A and B and the response lists only A, so B
                        // becomes Undefined and one event reports Unknown and disabled. TryUpdate
                        // against the snapshot value skips B if an incremental event changed it
                        // meanwhile, and entries already Undefined are left alone.
                        if (!receivedStateIds.Contains(deviceObjectId) &&
                            !previousCachedState.Equals(CachedDeviceState.Undefined) &&
                            deviceStateCache.TryUpdate(deviceObjectId, CachedDeviceState.Undefined, previousCachedState))
                        {
                            updateCount++;
                            if (initialCacheUpdateCompleted) // Normal update while running
                            {
                                SafeRaiseDeviceStateChange(deviceObjectId, CachedDeviceState.Undefined, ref errorCount);
                            }
                        }
                    }

                    Log.Debug($"DeviceStateService - all states refreshed (updated: {updateCount})");
                    if (errorCount > 0)
                    {
                        Log.Error($"DeviceStateService - {errorCount} subscriber calls failed");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("ProvideCurrentState Response Error", ex);
            }
            finally
            {
                // Always completes the pending query, even after an exception or unexpected data,
                // so waiters return without hitting the timeout.
                CompletePendingQuery();
            }
        }

        /// <summary>
        /// Every throwing call is counted in failCount, but only the first failure of a batch is
        /// logged. As with any multicast delegate, handlers after the throwing one do not run for
        /// that change.
        /// </summary>
        private void SafeRaiseDeviceStateChange(Guid objectId, CachedDeviceState state, ref int failCount)
        {
            try
            {
                DeviceStateChange?.Invoke(this, new DeviceStateChangeEventArgs(objectId, state.Status, !state.IsEnabled));
            }
            catch (Exception ex)
            {
                if (failCount++ == 0)
                {
                    Log.Error("Failed to raise device state change event", ex);
                }
            }
        }

        private void NewEventsListener_OnConnectedStateChanged(object sender, EventArgs e)
        {
            // Reads the state from the field; if Unregister has already cleared it, this counts as
            // disconnected.
            var isConnected = newEventsListener?.IsConnected ?? false;
            if (isConnected)
            {
                Log.Debug("DeviceStateService - Connection to event server was reestablished");
                // On reconnection, a forced full refresh runs on the thread pool after
                // ReconnectionDelay. Its outcome, including a TimeoutException, goes to the
                // tracker rather than to any caller, and a closed service makes the refresh return
                // at once.
                Task.Delay(ReconnectionDelay)
                    .ContinueWith(_ => RefreshStatesIfNeededAsync(forceRefresh: true, CancellationToken.None), TaskScheduler.Default)
                    .Unwrap()
                    .Track(Tracker.Instance, "Refresh device states");
            }

            // Raised for both connection and disconnection, after the refresh has only been
            // scheduled.
            ConnectionStatusChange?.Invoke(this, new ConnectionStatusChangeEventArgs(isConnected));
        }

        /// <summary>
        /// Immutable value stored in the cache. Equality is by Status and IsEnabled, which
        /// TryUpdateStateCache relies on both to filter unchanged states and for its
        /// compare-and-swap.
        /// </summary>
        private class CachedDeviceState : IEquatable<CachedDeviceState>
        {
            /// <summary>
            /// Used for devices that are unknown, unreadable or missing from the latest full
            /// refresh; reports Unknown status and disabled.
            /// </summary>
            public static readonly CachedDeviceState Undefined = new CachedDeviceState(DeviceStatus.Unknown, false);

            public CachedDeviceState(DeviceStatus status, bool isEnabled)
            {
                Status = status;
                IsEnabled = isEnabled;
            }

            public DeviceStatus Status { get; }
            public bool IsEnabled { get; }

            public bool Equals(CachedDeviceState other)
            {
                if (other == null) { return false; }
                return Status == other.Status && IsEnabled == other.IsEnabled;
            }

            public override bool Equals(object obj) => Equals(obj as CachedDeviceState);

            /// <summary>
            /// Combines both fields with a 17/23 multiply-add, consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                var hash = 17;
                hash = hash * 23 + (int)Status;
                hash = hash * 23 + IsEnabled.GetHashCode();
                return hash;
            }
        }
    }
}
