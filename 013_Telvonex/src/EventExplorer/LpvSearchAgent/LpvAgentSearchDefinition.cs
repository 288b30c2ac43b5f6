/*
 * Runs a licence plate search over recorded metadata for one search session. Search reads the
 * plate text and the custom filter values from SearchCriteria and keeps only the set ones. It
 * turns them into event rules on the MetadataSearcher, then blocks while that searcher scans the
 * metadata devices related to the chosen cameras. Each match comes back through OnMatch and is
 * fired as a result tied to the related camera. Afterwards a notification is shown or hidden, and
 * Close and Dispose tear it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Lpv;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace Telvonex.EventExplorer.LpvSearchAgent
{
    public class LpvAgentSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Troubleshooting banner that is shown after a search and hidden again by the next search,
        /// Close or Dispose.
        /// </summary>
        private readonly SmartClientNotification notification;
        private readonly MetadataSearcher metadataSearcher;

        public LpvAgentSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            metadataSearcher = new LpvMetadataSearcher();
            // Subscribed once in the constructor, so every search run by this instance delivers
            // its matches through the same handler.
            metadataSearcher.OnMatch += LpvMetadataSearcher_OnMatch;
        }

        /// <summary>
        /// Returns the first related item of kind Camera, or null when the metadata item has none.
        /// </summary>
        public static Item GetFirstRelatedCamera(Item metaData)
        {
            return metaData.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Camera);
        }

        /// <summary>
        /// Returns the first related item of kind Metadata, or null when the camera has none.
        /// </summary>
        public static Item GetFirstRelatedMetadataDevice(Item camera)
        {
            return camera.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Metadata);
        }

        public override void Close()
        {
            // Hides the banner before the base class closes the definition, so a message from the
            // last search does not outlive it.
            notification.Hide();

            base.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { if (disposing) { notification.Dispose(); } }

        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                var filterInput = new Dictionary<SearchFilterType, LpvFilterValue>
                {
                    // the license plate filter is different from the rest
                    { SearchFilterType.LicencePlate, new LpvFilterValue(GetLpTextFilter()) }
                };

                // get all remaining filters
                foreach (var filter in CustomLpvSearchFilterList.GetList())
                {
                    var filterValue = GetFilterValue(filter);

                    // If two filters share a FilterType, Add throws; that lands in the catch below
                    // and is reported as a search error.
                    filterInput.Add(filter.FilterType, filterValue);
                }

                // discard any empty/null filter values
                var filterValues = filterInput.Where(f => f.Value.IsSet).ToDictionary(f => f.Key, f => f.Value);

                Log.Info("New LPV search: " + string.Join(", ", filterValues.Select(f => $"{f.Key}={f.Value}")));

                // Set the filter for each of the queried metadata ACAPs: a rule about the event type and a condition for each filter
                SetLprFilter(filterValues);

                // Wait blocks until the scan ends, and OnMatch fires results during that time. A
                // failure surfaces here as an AggregateException.
                metadataSearcher.StartAsync(GetMetadataDevices(items), new SearchParameters(from, to, false, sessionId), cancellationToken).Wait();

                Log.Info($"LPV search complete: {metadataSearcher.MatchCount} matches");

                // The check finishes synchronously, so the returned task is already complete when
                // it is tracked.
                CheckForConfigurationProblemsAsync(items).Track(Tracker.Instance, "Check For LPV Configuration Problems");
            }
            catch (Exception e)
            {
                // Unwraps the exception thrown through Wait so the tracker and the error event get
                // the underlying cause, not the wrapper.
                if (e is AggregateException) e = ((AggregateException)e).Flatten().InnerException;

                Tracker.Instance.TrackError("LPV Search Error", e);

                FireErrorOccurredEvent(sessionId, new LpvSearchError(e));
            }
        }

        /// <summary>
        /// Keeps an ACAP only if it defines every filter type that is set. For example, if a plate
        /// and a second filter are set, an ACAP lacking the second is dropped. With no set filters,
        /// All is true, so every ACAP gets a rule with no conditions.
        /// </summary>
        private void SetLprFilter(Dictionary<SearchFilterType, LpvFilterValue> filterInput)
        {
            // get the ACAPs that fit the given filters
            var metadataAcaps = LpvAcapList.GetList()
                .Where(a => filterInput.All(s => a.FilterDefinitions.Any(f => f.FilterType == s.Key)));

            var eventRules = new List<EventRule>();

            foreach (var acap in metadataAcaps)
            {
                var conditions = new List<Condition>();

                // for each filter the user specified...
                foreach (var input in filterInput)
                {
                    // ...find metadata key with respect to the current metadata ACAP...
                    string filterKey = acap.FilterDefinitions.FirstOrDefault(f => f.FilterType == input.Key).MetadataKey;

                    // ...and save it. One of these will be saved per given filter
                    conditions.Add(new Condition(filterKey, input.Value.GetValue(filterKey)));
                }

                // save the ACAP rule collection of conditions.
                eventRules.Add(new EventRule("LPR", acap.EventTopic, conditions: conditions));
            }

            // set all data to recorded query
            metadataSearcher.EventRules = eventRules;
        }

        private List<Item> GetMetadataDevices(IEnumerable<Item> cameraItems)
        {
            var devices = new List<Item>();
            foreach (var camera in cameraItems)
            {
                var device = GetFirstRelatedMetadataDevice(camera);
                if (device != null) devices.Add(device);
            }
            return devices;
        }

        private string GetLpTextFilter()
        {
            var lpFilterValues = VehicleSearchFilterCategory.GetLicensePlateFilterValue(SearchCriteria);
            VehicleLicensePlateFilterValue lpFilterValue = lpFilterValues?.FirstOrDefault();
            if (lpFilterValue != null) return lpFilterValue.LicensePlate;

            return string.Empty;
        }

        private LpvFilterValue GetFilterValue(LpvSearchFilter filter)
        {
            // find the corresponding filter from search criteria submitted by user
            var filterValue = SearchCriteria.AllFilterValues.ToList().FirstOrDefault(f => f.Key.Name == filter.Name).Value;

            if (filterValue != null)
            {
                if (filter is LpvTwoChoicesFilter) //enum array filter
                {
                    // Only the first value of a two-choices filter is read, and its selected ids
                    // are mapped by the filter itself.
                    var values = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                    return ((LpvTwoChoicesFilter)filter).GetValue(values);
                }
                return new LpvFilterValue(((StringFilterValue)filterValue.First()).Text);
            }

            // Returned when the user left this filter out of the criteria; the IsSet check in
            // Search decides whether it is kept.
            return new LpvFilterValue();
        }

        /// <summary>
        /// Derives a stable id from the device id and the trigger time to the second. Two matches
        /// on the same device within one second therefore get the same Guid. The 16-byte hash fills
        /// the Guid exactly.
        /// </summary>
        private Guid MakeResultId(Item item, DateTime triggerTime)
        {
            string strHashData = $"TelvonexLPV:{item.FQID.ObjectId}:{triggerTime:s}";

            var hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var hashData = System.Text.Encoding.Default.GetBytes(strHashData);

            return new Guid(hasher.ComputeHash(hashData));
        }

        private Task CheckForConfigurationProblemsAsync(IEnumerable<Item> items)
        {
            string troubleShootMessage = string.Empty;

            // If there were no matches AND none of the selected cameras have a corresponding metadata device, the user should be told
            if (metadataSearcher.MatchCount == 0 && GetMetadataDevices(items).Count() == 0)
            {
                troubleShootMessage = "None of the selected devices is configured to record metadata events. Refer to the technical guide on how to setup License Plate Verifier.";
            }

            if (!string.IsNullOrEmpty(troubleShootMessage))
            {
                notification.Show("TELVONEX License Plate Verifier: " + troubleShootMessage, VideoOS.Platform.Messaging.SmartClientMessageDataType.Message);
            }
            else
            {
                notification.Hide();
            }

            return Task.CompletedTask;
        }

        private void LpvMetadataSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;

            // The playback window spans five seconds either side of the trigger, so a trigger at
            // 12:00:10 gives 12:00:05 to 12:00:15.
            var result = new AcapSearchResultData(MakeResultId(e.MetadataItem, triggerTime), e.SimpleItems, LpvAcapList.GetList())
            {
                Title = GetLicencePlateValue(e),
                Item = GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };

            // The cookie from the match is cast to Guid and used to route the result to its
            // session.
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { result });
        }

        /// <summary>
        /// Collects every licence plate metadata key across all ACAPs and returns the value of the
        /// first simple item with one of those names, or null if none matches.
        /// </summary>
        private string GetLicencePlateValue(MatchEventArgs e)
        {
            var acapLicencePlateFilters = LpvAcapList.GetList()
                .SelectMany(a => a.FilterDefinitions)?.Where(f => f.FilterType == SearchFilterType.LicencePlate);

            var lpKeys = acapLicencePlateFilters?.Select(lp => lp.MetadataKey);

            return e.SimpleItems.FirstOrDefault(i => lpKeys.Contains(i.Name))?.Value;
        }
    }
}
