/*
 * Runs a speed-zone search over metadata devices and turns matching metadata events into search
 * results for the platform's search framework. Search turns the current search criteria into one
 * event rule (SetFilters), hands it to an EventSearcher, and blocks until that search ends. While
 * Search waits, matches arrive through EventSearcher_OnMatch, which builds one result per match
 * and fires it under the event's cookie. After a search that was not cancelled, the report goes to
 * telemetry and is checked for configuration problems. Those problems are shown or cleared through
 * a Smart Client notification, which Close hides and Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.Data;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.Reporting;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using Telvonex.LoggerRegistryConfig;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform.Search.FilterValues;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.SearchAgents.SpeedSearch
{
    /// <summary>
    /// Owns the notification and the event searcher for its lifetime, and shares its SearchCriteria
    /// between SetFilters, logging and tracking.
    /// </summary>
    public class ZoneSpeedSearchDefinition : SearchDefinition, IDisposable
    {
        private readonly IFilterService filterService = new FilterService();
        private readonly SmartClientNotification notification;
        private readonly EventSearcher eventSearcher;
        /// <summary>
        /// Set once the analytics warning has been shown and never reset, so each instance shows
        /// that warning at most once.
        /// </summary>
        private bool hasShownAnalyticsWarning;

        public ZoneSpeedSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            this.notification = new SmartClientNotification(this);
            this.eventSearcher = new EventSearcher(new MetadataPlaybackReader());

            // Subscribed once here, so every match from any search run by this instance is routed
            // to EventSearcher_OnMatch.
            this.eventSearcher.OnMatch += this.EventSearcher_OnMatch;
        }

        public override void Close()
        {
            // Clears any configuration warning from the Smart Client before the base search
            // definition shuts down.
            this.notification.Hide();

            base.Close();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the notification is released here; when disposing is false there is nothing to do.
        /// </summary>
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
                var metadataDevices = DeviceItem.GetMetadataDevices(items);
                var timeRange = new TimeRange(from, to);
                var searchParameters = new SearchParameters(metadataDevices, timeRange, false, sessionId);

                Log.Info($"New speed search: [{timeRange}] Active filters: {this.GetActiveFiltersString()}");

                // Must run before StartAsync: it replaces the searcher's EventRules with rules
                // built from the current criteria, so each search uses the filters set when it
                // began.
                this.SetFilters();

                // Blocks this thread until the asynchronous search ends; a failure inside it
                // surfaces as an AggregateException, which is handled below.
                var searchReport = this.eventSearcher.StartAsync(searchParameters, cancellationToken).Result;

                // A cancelled search yields only a partial report, so that report is logged at
                // debug level and neither tracked nor checked for configuration problems.
                if (!cancellationToken.IsCancellationRequested)
                {
                    this.TrackSearch(timeRange, searchReport);
                    Log.Info($"Speed search complete. {searchReport}");
                    // The returned task is already complete because the check itself runs
                    // synchronously.
                    this.CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {searchReport}");
                }
            }
            catch (Exception e)
            {
                if (e is AggregateException a)
                {
                    // Flattening unwraps nested aggregates, so the first underlying exception is
                    // tracked and reported to the search UI instead of the wrapper.
                    e = a.Flatten().InnerException;
                }

                Tracker.Instance.TrackError("Zone Speed Search Error", e);
                this.FireErrorOccurredEvent(sessionId, new OptimizerSearchError(e));
            }
        }

        [Localizable(false)]
        private string GetActiveFiltersString()
        {
            var sb = new StringBuilder();
            foreach (var filterValue in this.GetActiveFiltersAndValues())
            {
                sb.Append($"<{filterValue.Key} = {filterValue.Value}>");
            }

            return sb.Length > 0 ? sb.ToString() : "<none>";
        }

        private IDictionary<SearchFilterType, string> GetActiveFiltersAndValues()
        {
            var activeFilters = new Dictionary<SearchFilterType, string>();
            // Only filters with at least one value are included; Add throws if two filters in the
            // list share a FilterType.
            foreach (var filter in ZoneSpeedSearchData.GetFilterList())
            {
                var filterValues = this.SearchCriteria.GetFilterValues(filter);
                if (filterValues.Any())
                {
                    // Several values of one filter are joined with " | ", each formatted by that
                    // filter's own display method.
                    activeFilters.Add(filter.FilterType, string.Join(" | ", filterValues.Select(v => filter.GetDisplayValue((FilterValueBase)v))));
                }
            }

            return activeFilters;
        }

        [Localizable(false)]
        private void SetFilters()
        {
            var eventRules = new List<EventRule>();
            var conditions = new List<ICondition>();

            // Filters without a selected value contribute no condition.
            var customRangeFilters = ZoneSpeedSearchData.GetFilterList()
                .Where(filter => this.SearchCriteria.GetFilterValues(filter).Any())
                .ToList();

            foreach (var filter in customRangeFilters)
            {
                // The ACAP definition supplies the metadata key and the optional unit converter
                // for this filter type.
                var acapAttribute = this.filterService.GetAcapFilterDefinition(ZoneSpeedSearchData.AcapDefinition, filter.FilterType);

                var key = acapAttribute.MetadataKey;
                if (filter is NumericRangeFilter)
                {
                    // Find selected value
                    var filterValues = this.SearchCriteria.GetFilterValues(filter);
                    // Only the first range value is used; if the filter holds none, no condition
                    // is added for it.
                    var single = filterValues?.Cast<DoubleRangeFilterValue>().FirstOrDefault();
                    if (single != null)
                    {
                        // Range bounds are entered in display units, so a UnitConverter maps both
                        // bounds back to the units of the metadata attribute before comparison.
                        if (acapAttribute.Converter is UnitConverter converter)
                        {
                            // Add filter for translating from displayed values to attribute values
                            conditions.Add(new NumericCondition(key, converter.ConvertFromDisplayValue(single.Low), converter.ConvertFromDisplayValue(single.High)));
                        }
                        else
                        {
                            conditions.Add(new NumericCondition(key, single.Low, single.High));
                        }
                    }
                }
                else
                {
                    // Any non-range filter is read as a list of string values through the filter
                    // service.
                    var vehicleSpeedList = this.filterService.GetFilterStringValues(this.SearchCriteria, filter, Telvonex.OptimizerCommon.Metadata.EventSearch.Acap.AcapType.ListValue);
                    if (vehicleSpeedList.Any())
                    {
                        conditions.Add(new StringCondition(key, vehicleSpeedList, true, true));
                    }
                }
            }

            // Exactly one rule is built per search, tied to the definition's event topic; it is
            // added even when the condition list is empty.
            eventRules.Add(new EventRule("SpeedFilterRule", ZoneSpeedSearchData.AcapDefinition.EventTopic, null, conditions, null));

            // Replaces the previous rules rather than appending, so conditions from an earlier
            // search do not carry over.
            this.eventSearcher.EventRules = eventRules;
        }

        [Localizable(false)]
        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString)
        {
            // The hash input combines the device object id, the trigger time in round-trip "o"
            // format and the result title, so finding the same match again produces the same input
            // string.
            return HashUtil.GetGuid($"TelvonexZoneSpeed:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var problem = string.Empty;

            // An empty report means none of the selected devices carried metadata.
            if (searchReport.DeviceReports.Count == 0)
            {
                // No devices with metadata found
                problem = Properties.Resources.DevicesHaveNoMetadata;
            }

            // The two problems never collide: FoundAnalytics can only be true when at least one
            // device report exists.
            if (!this.hasShownAnalyticsWarning)
            {
                // Check correct access to metadata data
                if (searchReport.DeviceReports.Any(d => d.Value.FoundAnalytics))
                {
                    // We found a device with analytics data activated
                    this.hasShownAnalyticsWarning = true;
                    problem = Properties.Resources.WarningAnalyticsOn;
                }
            }

            // With no problem the notification is hidden, so a warning from an earlier search
            // disappears once a later search is clean.
            if (!string.IsNullOrEmpty(problem))
            {
                this.notification.Show(Properties.Resources.SpeedSearchAgentDisplayName + ": " + problem, SmartClientMessageDataType.Attention);
            }
            else
            {
                this.notification.Hide();
            }

            return Task.CompletedTask;
        }

        [Localizable(false)]
        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;

            // Speed and zone name come from the matched event's attributes; a missing one becomes
            // the localized N/A text, giving a title such as "<speed> (N/A)".
            var vehicleSpeedString = this.GetDisplayValueFromFilterType(SearchFilterType.ZoneMaxSpeed, e.SimpleItems);
            var zoneNameString = this.GetDisplayValueFromFilterType(SearchFilterType.SpeedZoneName, e.SimpleItems);
            var resultName = vehicleSpeedString + " (" + zoneNameString + ")";

            // The result's camera is the first camera related to the metadata device.
            var resultData = new AcapSearchResultData(
                this.MakeResultId(e.MetadataItem, triggerTime, resultName),
                e.SimpleItems,
                ZoneSpeedSearchData.AcapDefinition)
            {
                Title = resultName,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(3),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(3)
            };

            // The cookie must hold a Guid or the cast throws; each match is fired as its own
            // one-element batch while Search is still blocked.
            this.FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { resultData });
        }

        [Localizable(false)]
        private string GetDisplayValueFromFilterType(SearchFilterType searchFilterType, List<SimpleItem> simpleItems)
        {
            var filterDefinitions = ZoneSpeedSearchData.AcapDefinition.FilterDefinitions.OfType<ExtendedAcapFilterDefinition>();
            var filterDefinition = filterDefinitions.FirstOrDefault(f => f.FilterType == searchFilterType);
            // With no definition for the type, the null key matches no attribute and the method
            // returns N/A, so past this check filterDefinition is non-null.
            var attributeValue = simpleItems.FirstOrDefault(i => i.Name.Equals(filterDefinition?.MetadataKey));
            if (attributeValue == null)
            {
                return Properties.Resources.NA;
            }

            // With a UnitConverter, the raw value is converted and suffixed with the display unit
            // after a space.
            if (filterDefinition.Converter is UnitConverter converter)
            {
                return converter.GetValue(attributeValue.Value) + " " + converter.DisplayUnit;
            }

            return attributeValue.Value;
        }

        [Localizable(false)]
        private void TrackSearch(TimeRange timeRange, SearchReport searchReport)
        {
            try
            {
                // Builds a JSON-like object string, one "key":"value" pair per active filter, or
                // "{}" when none is active.
                var filterDictionary = "{";
                filterDictionary += string.Join(",", this.GetActiveFiltersAndValues().Select(f => $"\"{f.Key}\":\"{f.Value}\""));
                filterDictionary += "}";

                var properties = new Dictionary<string, string>
                {
                    { "Filters", filterDictionary }
                };

                // MatchCount sums matches over all device reports; TimeRangeDays is fractional, so
                // a 12-hour range gives 0.5.
                var metrics = new Dictionary<string, double>
                {
                    { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                    { "DeviceCount", searchReport.DeviceReports.Count },
                    { "TimeRangeDays", timeRange.Duration.TotalDays },
                };

                Tracker.Instance.TrackEvent("Zone Speed Search", properties, metrics);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Zone Speed Search Tracking Error", e);
            }
        }
    }
}
