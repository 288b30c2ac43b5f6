/*
 * Runs a container search over recorded metadata and reports each matching event as a search
 * result. Search picks the filters the user gave values for and turns them into event rules on the
 * instance's EventSearcher through SetSearchFilter. It then blocks on the searcher, while matches
 * arrive through EventSearcher_OnMatch, which builds one result per event and fires it for the
 * session. After a finished, uncancelled search it records telemetry and shows or hides a smart
 * client notification about the metadata setup. The notification and searcher live as long as the
 * instance, so rules set by one search stay until the next search replaces them.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Container
{
    public class ContainerAgentSearchDefinition : SearchDefinition, IDisposable
    {
        [Localizable(false)]
        private readonly string ruleName = "Container";
        /// <summary>
        /// Warning banner shared by every search on this instance; it is hidden in Close and
        /// disposed in Dispose.
        /// </summary>
        private readonly SmartClientNotification notification;
        private readonly EventSearcher eventSearcher;
        /// <summary>
        /// Limits the analytics warning to once per instance, however many searches run.
        /// </summary>
        private bool hasShownAnalyticsWarning = false;
        private IFilterService filterService = new FilterService();

        public ContainerAgentSearchDefinition(SearchScope searchScope) : base(searchScope)
        {
            this.notification = new SmartClientNotification(this);
            this.eventSearcher = new EventSearcher(new MetadataPlaybackReader());
            // Subscribed once here, so every search on this instance reports matches through the
            // same handler.
            this.eventSearcher.OnMatch += this.EventSearcher_OnMatch;
        }

        public override void Close()
        {
            // The banner is taken down before the base class closes.
            this.notification.Hide();
            base.Close();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.notification.Dispose();
            }
        }

        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                TimeRange timeRange = new TimeRange(from, to);
                SearchParameters searchParameters = new SearchParameters(DeviceItem.GetMetadataDevices(items), timeRange, sessionId: sessionId);
                // Only filters with at least one value in the current criteria count as active.
                // GetActiveFilterInfo relies on this when it takes the first value of each filter.
                List<CustomSearchFilter> activeFilters =
                    ContainerSearchFilterList.GetList().Where(
                        filter => this.SearchCriteria.GetFilterValues(filter).Any()).ToList();

                string filterText = this.GetLogInfo(activeFilters);
                Log.Info($"New container search: [{timeRange}] Active filters: {filterText}");
                // Sets the searcher's rules before it starts, so this run does not use the
                // previous search's rules.
                SetSearchFilter(activeFilters);

                // Blocks until the search ends; a failure inside the task surfaces from Result as
                // an AggregateException, which is handled below.
                SearchReport searchReport = this.eventSearcher.StartAsync(searchParameters, cancellationToken).Result;

                // A cancelled search skips telemetry and the configuration check, and only logs
                // its partial report.
                if (!cancellationToken.IsCancellationRequested)
                {
                    this.TrackSearch(timeRange, searchReport, activeFilters);

                    Log.Info($"Container search complete. {searchReport}");

                    // The check does its work synchronously and returns an already completed task.
                    this.CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {searchReport}");
                }
            }
            catch (Exception exception)
            {
                if (exception is AggregateException aggregateException)
                {
                    // Unwraps the exception thrown by Result, so the tracked and reported error is
                    // the underlying one and not the wrapper; Flatten also opens nested
                    // aggregates.
                    exception = aggregateException.Flatten().InnerException;
                }

                Tracker.Instance.TrackError("Metadata Search Error", exception);
                // Failures reach the platform as a search error for this session instead of
                // leaving the method.
                this.FireErrorOccurredEvent(sessionId, new OptimizerSearchError(exception));
            }
        }

        private void SetSearchFilter(List<CustomSearchFilter> activeFilters)
        {
            // One rule per compatible analytics source, each carrying one condition per active
            // filter that has values.
            List<EventRule> customRules = new List<EventRule>();
            foreach (AcapDefinition acap in ContainerAcapList.GetList())
            {
                if (this.filterService.IsAcapCompatible(acap, activeFilters))
                {
                    List<ICondition> conditions = new List<ICondition>();
                    foreach (CustomSearchFilter filter in activeFilters)
                    {
                        // Metadata key of this filter type on this source, e.g. "ContainerCode"
                        // for SearchFilterType.ContainerCode.
                        string metadataKey = this.filterService.GetAcapFilterDefinition(acap, filter.FilterType).MetadataKey;
                        List<string> filterStringValues = this.filterService.GetFilterStringValues(this.SearchCriteria, filter, acap.AcapType);

                        if (filterStringValues.Any())
                        {
                            // Any value of one filter may match, also in part and ignoring case.
                            conditions.Add(new StringCondition(
                                               metadataKey,
                                               filterStringValues,
                                               partialMatch: true, ignoreCase: true));
                        }
                    }

                    // A rule is added even when no filter yielded values, in which case its
                    // condition list is empty.
                    customRules.Add(new EventRule(ruleName, acap.EventTopic, null, conditions));
                }
            }

            // Replaces, not appends to, the rules of any earlier search.
            this.eventSearcher.EventRules = customRules;
        }

        private Dictionary<string, string> GetActiveFilterInfo(List<CustomSearchFilter> activeFilters)
        {
            // Keyed by filter name; names carry a numeric prefix from ContainerSearchFilterList,
            // so they differ. Only the first value is shown, e.g. a filter with values ABC and XYZ
            // appears as ABC.
            return activeFilters.ToDictionary(
                filter => filter.Name,
                filter => filter.GetDisplayValue(
                    this.SearchCriteria.GetFilterValues(filter).First()));
        }

        [Localizable(false)]
        private string GetLogInfo(List<CustomSearchFilter> activeFilters)
        {
            var filterInfo = this.GetActiveFilterInfo(activeFilters);
            if (!filterInfo.Any())
            {
                // Placeholder logged when no filter is active.
                return "<none>";
            }

            return string.Join(" ", filterInfo.Select(f => $"<{f.Key} = {f.Value}>"));
        }

        [Localizable(false)]
        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString)
        {
            // The id is derived only from the metadata device's object id, the trigger time in
            // round-trip format and the container code.
            return HashUtil.GetGuid($"ContainerRecognition:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        /// <summary>
        /// Picks at most one message. With no device reports it warns of missing metadata; the
        /// first time any device reports analytics, that warning replaces it. With no message, the
        /// banner is hidden.
        /// </summary>
        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            string errorMessage = string.Empty;
            if (searchReport.DeviceReports.Count == 0)
            {
                errorMessage = Resources.DevicesHaveNoMetadata;
            }

            if (!this.hasShownAnalyticsWarning)
            {
                if (searchReport.DeviceReports.Any(d => d.Value.FoundAnalytics))
                {
                    this.hasShownAnalyticsWarning = true;
                    errorMessage = Resources.WarningAnalyticsOn;
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                this.notification.Show(
                    string.Format(Resources.ContainerErrorNotification, errorMessage),
                    SmartClientMessageDataType.Warning);
            }
            else
            {
                this.notification.Hide();
            }

            return Task.CompletedTask;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            DateTime triggerTime = e.Timestamp;

            // The container code is read from the item named by KeyContainerCode and serves as
            // both title and part of the id.
            string resultText = e.SimpleItems.FirstOrDefault(i => i.Name == ContainerAcapList.KeyContainerCode).Value;

            Guid resultId = this.MakeResultId(e.MetadataItem, triggerTime, resultText);

            // Finds the source definition by event topic; the result is null if the topic matches
            // none in the list.
            AcapDefinition acap = ContainerAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));

            // The result spans five seconds either side of the trigger, a ten-second window, and
            // is shown on the first camera related to the metadata device.
            AcapSearchResultData result = new AcapSearchResultData(resultId, e.SimpleItems, acap)
            {
                Title = resultText,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };

            // The event cookie is cast to Guid and used as the session id for this result.
            this.FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { result });
        }

        [Localizable(false)]
        private void TrackSearch(TimeRange timeRange, SearchReport searchReport, List<CustomSearchFilter> activeFilters)
        {
            try
            {
                Dictionary<string, string> filterInfo = this.GetActiveFilterInfo(activeFilters);
                string filters = "{";
                // Builds a JSON-like object by hand; two filters give {"name1":"v1","name2":"v2"}.
                filters += string.Join(",", filterInfo.Select(f => $"\"{f.Key}\":\"{f.Value}\""));
                filters += "}";

                IDictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Filters", filters }
                };

                IDictionary<string, double> measurements = new Dictionary<string, double>
                {
                    { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                    { "DeviceCount", searchReport.DeviceReports.Count },
                    { "TimeRangeDays", timeRange.Duration.TotalDays }
                };

                Tracker.Instance.TrackEvent("Container Search", properties, measurements);
            }
            catch (Exception exception)
            {
                // A tracking failure is reported but never fails the search.
                Tracker.Instance.TrackError("Container Search Tracking Error", exception);
            }
        }
    }
}
