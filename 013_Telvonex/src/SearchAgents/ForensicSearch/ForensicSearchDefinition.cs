/*
 * Runs one forensic metadata search per request and streams matches back as search results. Each
 * Search call sets the current session ID, clears the seen-result set and rebuilds the device map,
 * then blocks until the searcher finishes. The searcher's OnMatch event delivers batches of
 * matches, and any batch whose cookie differs from the current session is dropped. The session ID
 * and the result set are shared between the search thread and the match handler under
 * sessionIdLock. After a search that was not cancelled, it sends usage telemetry and shows or
 * hides a configuration warning built from the search report.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using Telvonex.SearchAgents.Properties;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Messaging;

namespace Telvonex.SearchAgents.ForensicSearch
{
    public class ForensicSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Shared by every search on this definition: the configuration check shows or hides it,
        /// the two-second delay in Search can hide it, and Close hides it.
        /// </summary>
        readonly SmartClientNotification notification;
        readonly VideoObjectSearcher videoObjectSearcher;
        Guid currentSessionId;
        /// <summary>
        /// Replaced on every search so each match can be traced from its device ID to a related
        /// camera.
        /// </summary>
        Dictionary<DeviceId, Item> metadataDeviceMap = new Dictionary<DeviceId, Item>();
        object sessionIdLock = new object();
        /// <summary>
        /// Result IDs already sent in the current session, cleared when each search starts. A
        /// repeated ID is only logged; the result is still sent.
        /// </summary>
        HashSet<Guid> resultIdMap = new HashSet<Guid>();

        public ForensicSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            videoObjectSearcher = new VideoObjectSearcher();
            // The handler runs for every batch the searcher reports, including batches from an
            // earlier session that are still arriving.
            videoObjectSearcher.OnMatch += VideoObjectSearcher_OnMatch;
        }

        public override void Close()
        {
            // Hiding first keeps a configuration warning from staying visible after the search is
            // closed.
            notification.Hide();
            base.Close();
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed members are released, so there is nothing to do when disposing is
            // false.
            if (disposing)
            {
                notification.Dispose();
                videoObjectSearcher.Dispose();
            }
        }

        #endregion

        #region Search execution

        /// <summary>
        /// This overload carries no sort order, so results are requested in descending order.
        /// </summary>
        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken ct)
        {
            Search(sessionId, from, to, items, false, ct);
        }

        protected override void Search(SearchInput searchInput, CancellationToken ct)
        {
            // Only the two ascending sort orders give true; any other order searches descending.
            bool ascendingOrder = searchInput.SortOrder == SearchSortOrder.TimeAscending || searchInput.SortOrder == SearchSortOrder.RelevanceAscending;

            Search(searchInput.SessionId, searchInput.From, searchInput.To, searchInput.Items, ascendingOrder, ct);
        }

        void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, bool ascendingOrder, CancellationToken ct)
        {
            bool isSearchPending = false;

            try
            {
                // The delayed continuation reads this captured flag. If the search is still
                // running after two seconds, it hides any notification still showing. If the
                // search finishes first, the flag is false and the warning set by the
                // configuration check is left alone.
                isSearchPending = true;
                Task.Delay(TimeSpan.FromSeconds(2.0)).ContinueWith(a =>
                {
                    if (isSearchPending)
                        notification.Hide();
                });

                TimeRange dataRange = new TimeRange(from, to);
                // Only the metadata devices among the selected items are searched.
                List<Item> metadataDevices = DeviceItem.GetMetadataDevices(items);
                SearchParameters searchParameters = new SearchParameters(metadataDevices, dataRange, ascendingOrder, sessionId);
                // ToDictionary throws if two items give the same DeviceId, and the catch below
                // reports that as a search error.
                metadataDeviceMap = metadataDevices.ToDictionary(d => new DeviceId(d), d => d);

                // Setting the session ID and clearing the result set under one lock means the
                // match handler never sees the new session paired with the old session's IDs.
                lock (sessionIdLock)
                {
                    currentSessionId = sessionId;
                    resultIdMap.Clear();
                }

                Log.Info($"New forensic search: [{dataRange}] Active filters: {GetActiveFiltersString()} " +
                    $"Session: {sessionId}");

                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Result blocks this thread until the searcher is done, and any failure arrives
                // wrapped in an AggregateException.
                SearchReport searchReport = videoObjectSearcher.StartAsync(searchParameters, SearchCriteria, ct).Result;
                sw.Stop();

                // Cleared before the configuration check so that the pending delay cannot hide a
                // warning the check is about to show.
                isSearchPending = false;

                // A cancelled search skips telemetry and the configuration check and only logs its
                // partial report.
                if (!ct.IsCancellationRequested)
                {
                    // Track regardless of matching results - useful info is available about the source data. 
                    TrackSearch(dataRange, searchReport, videoObjectSearcher.MatchCount);

                    Log.Info($"Forensic search complete ({sw.Elapsed:hh\\:mm\\:ss})." +
                        $" Total matches: {videoObjectSearcher.MatchCount} {searchReport}");

                    // The check does its work synchronously and returns an already completed task.
                    CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report ({sw.Elapsed:hh\\:mm\\:ss}): " +
                        $"{searchReport}");
                }
            }
            catch (Exception ex)
            {
                // Flatten followed by InnerException gives the first underlying failure, so the
                // error shows the real cause rather than the wrapper.
                if ((ex as AggregateException) is AggregateException a)
                    ex = a.Flatten().InnerException;

                Tracker.Instance.TrackError("Metadata Search Error", ex);
                // The error goes to the host for this session and is not rethrown.
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(ex));
            }
        }
        [System.ComponentModel.Localizable(false)]
        string GetActiveFiltersString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<SearchFilterType, string> kvp in GetActiveFiltersAndValues())
                sb.Append($"<{kvp.Key} = {kvp.Value}>");

            return sb.Length > 0 ? sb.ToString() : "<none>";
        }

        /// <summary>
        /// Filters with no selected values are left out. Each remaining filter's values are joined
        /// with " | " using that filter's display text. Add throws if the list holds two filters of
        /// the same type.
        /// </summary>
        IDictionary<SearchFilterType, string> GetActiveFiltersAndValues()
        {
            Dictionary<SearchFilterType, string> activeFilters = new Dictionary<SearchFilterType, string>();

            foreach (CustomSearchFilter filter in ForensicSearchFilterList.GetList())
            {
                var filterValues = SearchCriteria.GetFilterValues(filter);
                if (filterValues.Any())
                    activeFilters.Add(filter.FilterType, string.Join(" | ", filterValues.Select(v => filter.GetDisplayValue(v))));
            }

            return activeFilters;
        }

        /// <summary>
        /// Track information about what the user is filtering on - this is critical for optimizing development efforts and
        /// focus resources on high-usage, important areas. 
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        void TrackSearch(TimeRange timeRange, SearchReport searchReport, int matchCount)
        {
            // For future reference, the properties are:
            // "IsAnalytics" - records whether the source data is analytics
            // "Filters" - names and values of the active filters
            // "HasObjectType" - records whether the source data has object type info
            // "HasVehicleType" - records whether the source data has vehicle type info
            // "HasColor" - records whether the source data has color info
            // "DeviceCount" - number of devices searched
            // "TimeRangeDays" - length of the time range searched, in days
            // "ObjectsPerHour" - avg. rate of object reports generated per hour by the source cameras
            // "ObjectsPerMatch" - avg. number of source objects after all grouping logic
            // "ConsolidatedMetadataDeviceCount" - number of devices with consolidated metadata
            try
            {
                // Produces an object-like string, for example {"ObjectType":"A | B"}, or {} when
                // no filter is active.
                var activeFilters = GetActiveFiltersAndValues();
                string activeFiltersString = "{";
                activeFiltersString += string.Join(",", activeFilters.Select(f => $"\"{ f.Key}\":\"{ f.Value}\""));
                activeFiltersString += "}";

                Tracker.Instance.TrackEvent("Forensic Search",
                    new Dictionary<string, string>
                    {
                        { "IsAnalytics", searchReport.DeviceReports.Any(d => !d.Value.DataRanges.IsEmpty).ToString() },
                        { "Filters", activeFiltersString },
                        { "HasObjectType", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.ObjectType)).ToString() },
                        { "HasVehicleType", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.VehicleType)).ToString() },
                        { "HasColor", searchReport.DeviceReports.Any(d => d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.Color) ||
                                                                          d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.Color)).ToString()}
                    },
                    new Dictionary<string, double>
                    {
                        { "DeviceCount", searchReport.DeviceReports.Count },
                        { "TimeRangeDays", timeRange.Duration.TotalDays },
                        { "ObjectsPerHour", searchReport.DeviceReports.Count > 0 ? searchReport.DeviceReports.Average(d =>
                            {
                                // Despite its name, the value is the duration in ticks; it serves
                                // only as the zero test before dividing by TotalHours.
                                long seconds = d.Value.SearchedRanges.Duration.Ticks;
                                // Prevent potential "divide by zero" exception
                                return seconds > 0 ? d.Value.ObjectCount / d.Value.SearchedRanges.Duration.TotalHours : 0;
                            }) : 0 },
                        { "ObjectsPerMatch", matchCount > 0 ? searchReport.DeviceReports.Sum(d => d.Value.ObjectCount) / matchCount : 0 },
                        { "ConsolidatedMetadataDeviceCount", searchReport.DeviceReports.Count(d => (d.Value.HasConsolidatedMetadata)) }
                    });
            }
            catch (Exception ex)
            {
                // A telemetry failure is only recorded and does not affect the search result.
                Tracker.Instance.TrackError("Forensic Search Tracking Error", ex);
            }
        }

        [System.ComponentModel.Localizable(false)]
        Guid MakeResultId(SourceObjectId sourceObjectId, DateTime triggerTime)
        {
            // The ID is deterministic. The "s" format drops fractional seconds, so the same object
            // and trigger time to the second always give the same GUID, which is what the
            // duplicate check in the match handler detects.
            return HashUtil.GetGuid($"ForensicSearch:{sourceObjectId}:{triggerTime:s}");
        }

        /// <summary>
        /// The first rule that applies wins, in this order: no device reports; any device with
        /// empty data ranges; an object type filter on devices lacking object type, or lacking
        /// vehicle type when vehicle type IDs are selected; then a color filter on devices lacking
        /// color. All of the work is done before the completed task is returned.
        /// </summary>
        Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            IEnumerable<SelectionFilterValue> objectTypeSelectionFilterValues = GetFilterValues(SearchFilterType.ObjectType).Cast<SelectionFilterValue>();
            IEnumerable<SelectionFilterValue> colorSelectionFilterValues      = GetFilterValues(SearchFilterType.VehicleColor).Cast<SelectionFilterValue>();

            // Simple tests for apparent configuration problems - these are 100% heuristic-based
            // and are therefore vulnerable to false positives. They are intended to help
            // non-techies to correct common configuration problems quickly and easily.
            string configProblemMessage = String.Empty;
            if (searchReport.DeviceReports.Count == 0)
            {
                configProblemMessage = Resources.DevicesHaveNoMetadata;
            }
            else if (searchReport.DeviceReports.Any(d => d.Value.DataRanges.IsEmpty))
            {
                configProblemMessage = Resources.WarningAnalyticsMissing;
            }
            else if (objectTypeSelectionFilterValues.Any())
            {
                // Only selected IDs that are vehicle types trigger the vehicle type check.
                bool hasVehicleTypeIds = objectTypeSelectionFilterValues.SelectMany(t => t.SelectedIds).Any(i => ForensicSearchFilterList.IsVehicleTypeId(i));
                if (searchReport.DeviceReports.Any(d => !d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.ObjectType)))
                    configProblemMessage = Resources.WarningObjectTypeMissing;
                else if (hasVehicleTypeIds)
                {
                    if (searchReport.DeviceReports.Any(d => !d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.VehicleType)))
                        configProblemMessage = Resources.WarningVehicleTypeMissing;
                }
            }
            else if (colorSelectionFilterValues.Any())
            {
                if (searchReport.DeviceReports.Any(d => !d.Value.DetectedObjectAttributes.HasFlag(ObjectAttribute.Color)))
                    configProblemMessage = Resources.WarningColorAttributesMissing;
            }

            // An empty message hides any warning left over from an earlier search.
            if (!string.IsNullOrEmpty(configProblemMessage))
                notification.Show(string.Format(Resources.FsErrorNotification, configProblemMessage), SmartClientMessageDataType.Error);
            else
                notification.Hide();

            return Task.CompletedTask;
        }

        IReadOnlyCollection<FilterValueBase> GetFilterValues(SearchFilterType type)
        {
            var filter = ForensicSearchFilterList.GetList().FirstOrDefault(f => f.FilterType == type);
            // An empty list is returned when the filter list has no filter of this type, so the
            // callers' Any checks simply fail.
            return (filter != null) ? SearchCriteria.GetFilterValues(filter) : new List<FilterValueBase>();
        }

        void VideoObjectSearcher_OnMatch(object sender, VideoObjectsFoundEventArgs e)
        {
            lock (sessionIdLock)
            {
                // Drops batches from superseded sessions. The cast throws if the cookie is not a
                // Guid.
                if (!currentSessionId.Equals((Guid)e.Cookie))
                    return;

                List<ForensicSearchResultData> results = new List<ForensicSearchResultData>();
                foreach (VideoObject matchingObject in e.VideoObjects)
                {
                    DateTime triggerTime = matchingObject.StartTimeUtc;
                    Guid resultId = MakeResultId(matchingObject.Id, triggerTime);
                    // The indexer throws if a match's device is missing from the map built for the
                    // current search.
                    Item firstRelatedCamera = DeviceItem.GetFirstRelatedCamera(metadataDeviceMap[matchingObject.Id.DeviceId]);

                    results.Add(new ForensicSearchResultData(resultId, matchingObject, firstRelatedCamera));

                    if (resultIdMap.Contains(resultId))
                        Log.Error($"Duplicate result ID for {matchingObject.Id} @ {triggerTime.ToLocalTime()} " +
                            $"Session: {e.Cookie}");
                    else
                        resultIdMap.Add(resultId);
                }

                // Empty batches raise no event.
                if (results.Count > 0)
                    FireSearchResultsReadyEvent((Guid)e.Cookie, results);
            }
        }

        #endregion
    }
}
