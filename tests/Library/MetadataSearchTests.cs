/*
 * Runs the event searchers over a metadata recording that the constructor writes into the site
 * folder before each test. The recording holds, at offsets from Start, speed events at 0, 20 and
 * 30 s, plate reads for car 7 at 10 and 11 s and for car 8 at 40 s, an analytics frame at 12 s and
 * a packet at 13 s that is not XML. Each searcher reads through a MetadataPlaybackReader, matches
 * events against its EventRules and raises OnMatch for each hit. StartAsync returns a report per
 * device. Helpers build the packets and ONVIF event XML with UTC timestamps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// Event searches over the recorded metadata of the site's metadata device (the stand-in's
    /// recording file), as the search agents run them.
    /// </summary>
    [Collection(LibrarySite.Collection)]
    public class MetadataSearchTests
    {
        private const string SpeedTopic = "tns1:Telvonex/SpeedMonitor/TrackExitedZone";
        private const string LprTopic = "tns1:Telvonex/FFGroup/LPR";
        /// <summary>
        /// A fixed UTC start, so packet times and expected timestamps agree exactly.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);

        private readonly Item metadataDevice;
        /// <summary>
        /// Passed as the search cookie and expected back on each match.
        /// </summary>
        private readonly Guid sessionId = Guid.NewGuid();

        public MetadataSearchTests()
        {
            LibrarySite.Load();
            // The site's metadata device, whose id also names the recording file written below.
            metadataDevice = Configuration.Instance.GetItem(LibrarySite.MetadataId, Kind.Metadata);
            WriteRecording(
                Packet(0, Event(SpeedTopic, 0, ("max_speed", "4.2"), ("profile_id", "Gate"))),
                Packet(10, Event(LprTopic, 10, ("carID", "7"), ("text", "ABC12"))),
                Packet(11, Event(LprTopic, 11, ("carID", "7"), ("text", "ABC123"))),
                Packet(12, "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\"><tt:VideoAnalytics><tt:Frame UtcTime=\"" +
                           Time(12) + "\"/></tt:VideoAnalytics></tt:MetadataStream>"),
                Packet(13, "this is no xml"),
                Packet(20, Event(SpeedTopic, 20, ("max_speed", "12.5"), ("profile_id", "Road"))),
                Packet(30, Event(SpeedTopic, 30, ("max_speed", "14"), ("profile_id", "Road"))),
                Packet(40, Event(LprTopic, 40, ("carID", "8"), ("text", "XYZ9"))));
        }

        [Fact]
        public async Task EventsMatchingTheRuleAreRaisedNewestFirstWithWhatTheAgentsRead()
        {
            var searcher = new EventSearcher(new MetadataPlaybackReader());
            searcher.EventRules = new List<EventRule>
            {
                new EventRule("Fast", SpeedTopic, null, new List<ICondition> { new NumericCondition("max_speed", 10, 20) })
            };
            var matches = new List<MatchEventArgs>();
            searcher.OnMatch += (s, e) => matches.Add(e);

            // The 35 s range covers the events at 0 to 30 s but not the plate read at 40 s.
            var parameters = new SearchParameters(new[] { metadataDevice }, new TimeRange(Start, Start.AddSeconds(35)), false, sessionId);
            SearchReport report = await searcher.StartAsync(parameters);

            // Newest first: 30 s, then 20 s.
            Assert.Equal(new[] { Start.AddSeconds(30), Start.AddSeconds(20) }, matches.Select(m => m.Timestamp));
            MatchEventArgs first = matches[0];
            Assert.Equal("14", first.SimpleItems.Single(i => i.Name == "max_speed").Value);
            Assert.Equal(SpeedTopic, first.EventTopic);
            // The cookie is the session id given in the search parameters.
            Assert.Equal(sessionId, (Guid)first.Cookie);
            Assert.Same(metadataDevice, first.MetadataItem);

            DeviceReport deviceReport = report.DeviceReports[new DeviceId(metadataDevice)];
            Assert.Equal(2, deviceReport.MatchCount);
            Assert.True(deviceReport.FoundEvents);
            // The frame packet at 12 s is what sets FoundAnalytics.
            Assert.True(deviceReport.FoundAnalytics);
            // The searched ranges add up to the whole 35 s that was requested.
            Assert.Equal(TimeSpan.FromSeconds(35), deviceReport.SearchedRanges.Duration);
        }

        [Fact]
        public async Task OnlyTheTimeRangeIsRead()
        {
            var searcher = new EventSearcher(new MetadataPlaybackReader());
            // A rule with no conditions matches every event of its topic.
            searcher.EventRules = new List<EventRule> { new EventRule("Any speed", SpeedTopic, null, null) };
            var matches = new List<MatchEventArgs>();
            searcher.OnMatch += (s, e) => matches.Add(e);

            await searcher.StartAsync(new SearchParameters(new[] { metadataDevice }, new TimeRange(Start.AddSeconds(15), Start.AddSeconds(25)), true));

            // 15 to 25 s holds only the speed event at 20 s, so the events at 0 and 30 s must not
            // be read.
            Assert.Equal(Start.AddSeconds(20), matches.Single().Timestamp);
        }

        [Fact]
        public async Task TheReadsOfOneCarBecomeOneMatchAtItsFirstTimeWithItsLastPlate()
        {
            // One ACAP definition for the plate topic, with no filters.
            var acaps = new List<AcapDefinition> { new AcapDefinition(AcapType.FfGroup, LprTopic, new List<IAcapFilterDefinition>()) };
            var searcher = new LpvEventSearcher(new MetadataPlaybackReader(), false, acaps);
            searcher.EventRules = new List<EventRule>
            {
                new EventRule("Plate", LprTopic, null, new List<ICondition> { new StringCondition("text", "abc", true, true) })
            };
            var matches = new List<MatchEventArgs>();
            searcher.OnMatch += (s, e) => matches.Add(e);

            await searcher.StartAsync(new SearchParameters(new[] { metadataDevice }, new TimeRange(Start, Start.AddMinutes(1)), true, sessionId));

            // Car 7's reads at 10 and 11 s merge into one match: timestamp 10 s, plate ABC123 from
            // the later read.
            MatchEventArgs match = Assert.Single(matches);
            Assert.Equal("ABC123", match.SimpleItems.Single(i => i.Name == "text").Value);
            Assert.Equal(Start.AddSeconds(10), match.Timestamp);
            Assert.NotNull(match.Id);
            // The searcher reports which ACAP types it met in the data.
            Assert.Equal(new[] { AcapType.FfGroup }, searcher.AcapsFound);
        }

        [Fact]
        public async Task ADeviceThatIsNoMetadataDeviceFailsTheSearch()
        {
            // The camera item is not a metadata device, so the search throws
            // PathNotFoundMIPException.
            Item camera = Configuration.Instance.GetItem(LibrarySite.CameraId, Kind.Camera);
            var searcher = new EventSearcher(new MetadataPlaybackReader());

            await Assert.ThrowsAsync<PathNotFoundMIPException>(() =>
                searcher.StartAsync(new SearchParameters(new[] { camera }, new TimeRange(Start, Start.AddMinutes(1)))));
        }

        /// <summary>
        /// Time(12) gives "2024-05-01T12:00:12Z"; T and Z are copied as literals.
        /// </summary>
        private static string Time(int seconds) => Start.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ssZ");

        /// <summary>
        /// Packet(10, x) gives &lt;Packet Time="2024-05-01T12:00:10Z"&gt;x&lt;/Packet&gt;.
        /// </summary>
        private static string Packet(int seconds, string metadata) => $"<Packet Time=\"{Time(seconds)}\">{metadata}</Packet>";

        /// <summary>
        /// Builds an ONVIF notification whose message time matches the packet time for the same
        /// offset.
        /// </summary>
        private static string Event(string topic, int seconds, params (string Name, string Value)[] data)
        {
            // Each name and value pair becomes one SimpleItem in the message data.
            string items = string.Concat(data.Select(d => $"<tt:SimpleItem Name=\"{d.Name}\" Value=\"{d.Value}\"/>"));
            return "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\">" +
                   $"<tt:Event><wsnt:NotificationMessage><wsnt:Topic>{topic}</wsnt:Topic><wsnt:Message>" +
                   $"<tt:Message UtcTime=\"{Time(seconds)}\"><tt:Source/><tt:Data>{items}</tt:Data></tt:Message>" +
                   "</wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
        }

        private static void WriteRecording(params string[] packets)
        {
            // The file is named by the metadata device id inside the site's "metadata" folder.
            string file = Path.Combine(LibrarySite.Folder, "metadata", LibrarySite.MetadataId.ToString() + ".xml");
            // Overwritten for each test, so every test sees the same packets.
            File.WriteAllText(file, "<MetadataRecording>" + string.Concat(packets) + "</MetadataRecording>");
        }
    }
}
