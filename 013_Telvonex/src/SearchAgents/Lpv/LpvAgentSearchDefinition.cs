/*
 * Runs a vehicle license-plate search over metadata devices for the Smart Client search framework
 * and reports each match as a search result. Search turns the user's criteria into one event rule
 * per compatible acap and sets them on the shared LpvEventSearcher before starting it. It then
 * blocks until the searcher finishes. Matches reach EventSearcher_OnMatch, which shifts each
 * timestamp by the camera's sync offset and fires a result with a hashed id. After a search that
 * was not cancelled, it records usage statistics and shows or hides a warning notification about
 * the metadata configuration.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.Reporting.Reports;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using Newtonsoft.Json;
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
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace Telvonex.SearchAgents.Lpv
{
	public class LpvAgentSearchDefinition : SearchDefinition, IDisposable
	{
		/// <summary>
		/// Supplies per-camera settings, read here only for the sync offset in milliseconds.
		/// </summary>
		private readonly IReportWizardSettingsStore reportWizardSettingsStore;
		private readonly SmartClientNotification notification;
		private readonly LpvEventSearcher eventSearcher;
		/// <summary>
		/// Per-metadata-item offsets checked before the settings store; an item missing here falls
		/// back to a store lookup.
		/// </summary>
		private readonly Dictionary<Item, TimeSpan> syncOffsetMap;
		/// <summary>
		/// Decides which acaps fit the active filters and maps each filter type to an acap's
		/// metadata key and values.
		/// </summary>
		private IFilterService filterService = new FilterService();
		/// <summary>
		/// Set once the analytics warning has been shown, so that warning appears at most once for
		/// the life of this definition.
		/// </summary>
		private bool hasShownAnalyticsWarning;

		/// <summary>
		/// Event name given to every EventRule built in SetLprFilter.
		/// </summary>
		[Localizable(false)]
		private readonly string eventName = "LPR";

		// CONSTRUCTOR AND INIT METHODS **********************************************************

		public LpvAgentSearchDefinition(SearchScope searchScope)
			: base(searchScope)
		{
			reportWizardSettingsStore = new ReportWizardSettingsStore();
			syncOffsetMap = new Dictionary<Item, TimeSpan>();
			notification = new SmartClientNotification(this);
			// One searcher instance is reused for every search on this definition, so SetLprFilter
			// replaces its EventRules each time.
			eventSearcher = new LpvEventSearcher(new MetadataPlaybackReader(), false, LpvAcapList.GetList());
			// Matches are turned into Smart Client results in EventSearcher_OnMatch.
			eventSearcher.OnMatch += EventSearcher_OnMatch;
		}

		public override void Close()
		{
			// Clears any configuration warning still on screen before the base close runs.
			notification.Hide();

			base.Close();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the notification is disposed, and only when called through Dispose().
				notification.Dispose();
			}
		}

		// INHERITED SEARCH METHOD ***************************************************************

		protected override void Search(
			Guid sessionId,
			DateTime from,
			DateTime to,
			IEnumerable<Item> items,
			CancellationToken cancellationToken)
		{
			try
			{
				// Optimizer search specific input
				var timeRange = new TimeRange(from, to);
				// Only the metadata devices among the selected items are searched; sessionId
				// travels with the parameters.
				var searchParameters = new SearchParameters(
					DeviceItem.GetMetadataDevices(items),
					timeRange,
					false,
					sessionId);

				// A filter counts as active only when the criteria hold at least one value for it;
				// GetActiveFilterInfo depends on this when it calls First().
				var activeFilters = CustomLpvSearchFilterList.GetList()
					.Where(filter => SearchCriteria.GetFilterValues(filter).Any()).ToList();
				var activeFilterLogInfo = GetLogInfo(activeFilters);
				Log.Info($"New vehicle search: [{timeRange}] Active filters: {activeFilterLogInfo}");

				//Telvonex device search logic
				SetLprFilter(activeFilters);
				// Result blocks this thread until the searcher finishes; a fault inside it arrives
				// wrapped in an AggregateException, handled below.
				var searchReport = eventSearcher.StartAsync(searchParameters, cancellationToken).Result;

				// On cancellation the partial report is only logged, with no tracking or
				// notification.
				if (!cancellationToken.IsCancellationRequested)
				{
					// Search complete
					TrackSearch(timeRange, searchReport, activeFilters);
					Log.Info($"Vehicle search complete (centralized). {searchReport}");
					// The returned task is tracked rather than awaited, so Search does not wait on
					// it.
					CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
				}
				else
				{
					// Search cancelled
					Log.Debug($"Intermediate search report: {searchReport}");
				}
			}
			catch (Exception exception)
			{
				// Flatten followed by InnerException yields the first real inner exception instead
				// of the wrapper.
				if (exception is AggregateException aggregateException)
				{
					// Report the real inner exception, if any, so we get stack trace info.
					exception = aggregateException.Flatten().InnerException;
				}

				Tracker.Instance.TrackError("LPV Search Error", exception);
				FireErrorOccurredEvent(sessionId, new OptimizerSearchError(exception));
			}
		}
		// PRIVATE METHODS ***********************************************************************
		private void SetLprFilter(List<CustomSearchFilter> activeFilters)
		{
			// One rule per compatible acap; an acap skipped below contributes no rule.
			var eventRules = new List<EventRule>();
			var licensePlateValue = GetLpValue();

			foreach (var acap in LpvAcapList.GetList())
			{
				// Skip Acap if it's not compatible with the active filters
				if (!filterService.IsAcapCompatible(acap, activeFilters))
				{
					continue;
				}
				
				// Start list of conditions with license plate value
				var conditions = new List<ICondition>();

				// Add license plate condition
				if (!string.IsNullOrEmpty(licensePlateValue))
				{
					var definition = filterService.GetAcapFilterDefinition(acap, SearchFilterType.LicensePlate);
					var key = definition.MetadataKey;
					// The condition uses this acap's own metadata key for the plate, since each
					// acap defines its keys separately.
					conditions.Add(new StringCondition(key, licensePlateValue, true, true));
				}

				// Add filter conditions from active filters
				foreach (var filter in activeFilters)
				{
					var definition = filterService.GetAcapFilterDefinition(acap, filter.FilterType);
					var key = definition.MetadataKey;
					var filterValues = filterService.GetFilterStringValues(SearchCriteria, filter, acap.AcapType);

					// A filter whose values map to nothing for this acap type adds no condition.
					if (filterValues.Any())
					{
						conditions.Add(new StringCondition(key, filterValues, true, true));
					}
				}

				// Add event rule with conditions
				eventRules.Add(new EventRule(eventName, acap.EventTopic, null, conditions, null));
			}

			// Must be set before StartAsync; replaces the rules of any previous search.
			eventSearcher.EventRules = eventRules;
		}

		private string GetLpValue()
		{
			// Only the first plate value counts; a null result or no values gives an empty string,
			// so no plate condition is added.
			var filterValue = VehicleSearchFilterCategory.GetLicensePlateFilterValue(SearchCriteria)?.FirstOrDefault();
			return filterValue?.LicensePlate ?? string.Empty;
		}

		[Localizable(false)]
		private Dictionary<string, string> GetActiveFilterInfo(List<CustomSearchFilter> activeFilters)
		{
			var licensePlateValue = GetLpValue();

			// Keyed by filter name, so duplicate names would make ToDictionary throw; First()
			// relies on each filter passed in having a value.
			var activeFilterInfo = activeFilters.ToDictionary(
				filter => filter.Name,
				filter => filter.GetDisplayValue(SearchCriteria.GetFilterValues(filter).First()));

			if (!string.IsNullOrEmpty(licensePlateValue))
			{
				// Overwrites any filter entry already named "License plate".
				activeFilterInfo["License plate"] = licensePlateValue;
			}

			return activeFilterInfo;
		}

		[Localizable(false)]
		private string GetLogInfo(List<CustomSearchFilter> activeFilters)
		{
			var activeFilterInfo = GetActiveFilterInfo(activeFilters);
			return activeFilterInfo.Any()
				? string.Join(" ", activeFilterInfo.Select(f => $"<{f.Key} = {f.Value}>"))
				: "<none>";
		}

		[Localizable(false)]
		private Guid MakeResultId(Item item, AcapType acapType, DateTime triggerTime, long vehicleId, string resultString)
		{
			// NOTE: Don't change this method unless you know what you're doing. The result is used 
			// to detect duplicates in Smart Client, and matching must work across versions.
			var id = $"TelvonexLPV:{item.FQID.ObjectId}:{acapType}:" +
					 $"{triggerTime:o}:{vehicleId}:{resultString}";

			return HashUtil.GetGuid(id);
		}

		private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
		{
			var message = string.Empty;

			// No device reports means none of the selected devices yielded metadata.
			if (searchReport.DeviceReports.Count == 0)
			{
				message = Resources.DevicesHaveNoMetadata;
			}

			if (!hasShownAnalyticsWarning)
			{
				// When both checks hit, the analytics warning replaces the metadata message
				// because it is assigned second.
				var anyAnalyticsDevices = searchReport.DeviceReports.Any(d => d.Value.FoundAnalytics);
				if (anyAnalyticsDevices)
				{
					hasShownAnalyticsWarning = true;
					message = Resources.WarningAnalyticsOn;
				}
			}

			if (!string.IsNullOrEmpty(message))
			{
				notification.Show(string.Format(Resources.LpvErrorNotification, message), SmartClientMessageDataType.Warning, null);
			}
			else
			{
				// With nothing to report, an earlier warning is cleared.
				notification.Hide();
			}

			// All work above is synchronous, so an already completed task is returned.
			return Task.CompletedTask;
		}

		private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
		{
			// E.g. a match at 10:00:00.000 with a 250 ms offset gets trigger time 10:00:00.250.
			var triggerTime = e.Timestamp + GetCameraSyncOffset(e.MetadataItem);
			var licensePlateValue = GetLicensePlateValue(e);

			var acaps = LpvAcapList.GetList();
			// The acap that produced the match is found by its event topic.
			var acap = acaps.FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));

			// NOTE: MakeResultId must be unique for each search result reported.
			// Id prevents match for different search results having 0-TimeStamp as is sometimes the case.

			var resultId = MakeResultId(e.MetadataItem, acap.AcapType, triggerTime, e.Id.GetValueOrDefault(), licensePlateValue);

			// GetFirstRelatedItem of metadataDevice => camera		
			var searchResult = new AcapSearchResultData(resultId, e.SimpleItems, acap)
			{
				Title = licensePlateValue,
				Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
				RelatedItems = null,
				BeginTime = triggerTime - TimeSpan.FromSeconds(5),
				TriggerTime = triggerTime,
				EndTime = triggerTime + TimeSpan.FromSeconds(5)
			};

			// The match cookie is cast to Guid and used as the session id for the results.
			FireSearchResultsReadyEvent((Guid) e.Cookie, new[] {searchResult});
		}

		private TimeSpan GetCameraSyncOffset(Item metadataItem)
		{
			// With no map entry and no related camera, syncOffset keeps its default of
			// TimeSpan.Zero.
			if (!syncOffsetMap.TryGetValue(metadataItem, out var syncOffset))
			{
				var camera = DeviceItem.GetFirstRelatedCamera(metadataItem);
				if (camera != null)
				{
					var reportSettings = reportWizardSettingsStore.GetDeviceSettings(camera.FQID);
					syncOffset = TimeSpan.FromMilliseconds(reportSettings.OffsetMs);
				}
			}

			return syncOffset;
		}

		private string GetLicensePlateValue(MatchEventArgs e)
		{
			// Gathers the plate metadata keys of every acap; the query is lazy and is re-run for
			// each Contains call below.
			var licensePlateKeys = LpvAcapList.GetList()
				.SelectMany(a => a.FilterDefinitions)
				.Where(f => (f as ExtendedAcapFilterDefinition)?.FilterType == SearchFilterType.LicensePlate)
				.Select(lp => lp.MetadataKey);

			// Value of the first simple item whose name is a plate key, or null when none matches.
			var licensePlateValue = e.SimpleItems
				.FirstOrDefault(i => licensePlateKeys.Contains(i.Name))?.Value;

			return licensePlateValue;
		}

		[Localizable(false)]
		private void TrackSearch(TimeRange timeRange, SearchReport searchReport, List<CustomSearchFilter> activeFilters)
		{
			// Errors here are only reported as a tracking error, so they never reach the catch in
			// Search.
			try
			{
				var activeFilterInfo = GetActiveFilterInfo(activeFilters);
				// Each entry becomes e.g. "Color":"Red", joined into a JSON-like object string.
				var activeFilterKeyValuePairs = activeFilterInfo.Select(f => $"\"{f.Key}\":\"{f.Value}\"");
				var eventProperties = "{" + string.Join(",", activeFilterKeyValuePairs) + "}";

				// Acaps found by the searcher are formatted as a JSON-like string array.
				var acaps = eventSearcher.AcapsFound.Select(a => $"\"{a}\"");
				var acapsProperty = "[" + string.Join(",", acaps) + "]";

				Tracker.Instance.TrackEvent("Vehicle Search (centralized)",
					new Dictionary<string, string>
					{
						{"Filters", eventProperties},
						{"Acaps", acapsProperty}
					},
					new Dictionary<string, double>
					{
						{"MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount)},
						{"DeviceCount", searchReport.DeviceReports.Count},
						{"TimeRangeDays", timeRange.Duration.TotalDays}
					});
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackError("Vehicle Search Tracking Error", exception);
			}
		}
	}
}
