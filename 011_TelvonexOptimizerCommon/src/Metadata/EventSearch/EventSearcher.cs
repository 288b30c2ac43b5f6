using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    /// <summary>
    /// Searches the events in the metadata the reader delivers: every event that matches one of
    /// the EventRules (the first that matches) is raised as OnMatch and counted in the device's
    /// report.
    /// </summary>
    public class EventSearcher
    {
        private readonly IMetadataReader metadataReader;
        private SearchReport currentReport = new SearchReport();
        private bool parseErrorLogged;

        public EventSearcher(IMetadataReader metadataReader)
        {
            this.metadataReader = metadataReader;
        }

        public event MatchEventHandler OnMatch;

        public List<EventRule> EventRules { get; set; } = new List<EventRule>();

        /// <summary>
        /// Reads the devices' metadata and returns what was found on each. Matches are raised while
        /// it runs.
        /// </summary>
        public virtual async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            var report = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));
            currentReport = report;
            parseErrorLogged = false;

            EventHandler<MetadataEventArgs> handler = (sender, e) => HandleMetadata(e, report);
            metadataReader.OnMetadata += handler;
            try
            {
                SearchedRangeCollection searchedRanges = await metadataReader.StartAsync(searchParameters, ct);
                foreach (KeyValuePair<DeviceId, TimeRangeCollection> searched in searchedRanges)
                {
                    if (report.DeviceReports.TryGetValue(searched.Key, out DeviceReport deviceReport))
                    {
                        deviceReport.SearchedRanges = searched.Value;
                    }
                }
            }
            finally
            {
                metadataReader.OnMetadata -= handler;
            }

            return report;
        }

        /// <summary>
        /// Called for every event found; sends the event if a rule matches it.
        /// </summary>
        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            EventRule rule = EventRules.FirstOrDefault(r => r.Match(simpleEvent, new DeviceId(source)));
            if (rule != null)
            {
                SendMatch(simpleEvent, source, rule, cookie);
            }
        }

        protected void SendMatch(SimpleEvent simpleEvent, Item device, EventRule rule, object cookie, long? id = null)
        {
            if (currentReport.DeviceReports.TryGetValue(new DeviceId(device), out DeviceReport deviceReport))
            {
                deviceReport.MatchCount++;
            }

            OnMatch?.Invoke(this, new MatchEventArgs(simpleEvent.DeviceUtcTime, device, simpleEvent.Data.Items, rule, cookie,
                simpleEvent.Topic, id));
        }

        private void HandleMetadata(MetadataEventArgs e, SearchReport report)
        {
            var events = new List<SimpleEvent>();
            MetadataXmlDataType dataType;
            try
            {
                dataType = MetadataXmlParser.Parse(e.Metadata, e.Timestamp, events);
            }
            catch (XmlException ex)
            {
                // A packet that is not XML is skipped; it is logged once per search.
                if (!parseErrorLogged)
                {
                    parseErrorLogged = true;
                    Log.Error($"Error when parsing metadata of {e.Device.Name}", ex);
                }

                return;
            }

            if (report.DeviceReports.TryGetValue(new DeviceId(e.Device), out DeviceReport deviceReport))
            {
                deviceReport.FoundEvents |= dataType.HasFlag(MetadataXmlDataType.Events);
                deviceReport.FoundAnalytics |= dataType.HasFlag(MetadataXmlDataType.AnalyticsFrame);
                if (events.Any())
                {
                    deviceReport.DataRanges.Add(new TimeRange(e.Timestamp, e.Timestamp));
                }
            }

            foreach (SimpleEvent simpleEvent in events)
            {
                HandleSimpleEvent(simpleEvent, e.Device, e.Cookie);
            }
        }
    }
}
