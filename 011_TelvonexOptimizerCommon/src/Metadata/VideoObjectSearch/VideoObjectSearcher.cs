using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform.Search;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Searches the objects its source finds (by default in the devices' recorded metadata): an
    /// object matches when it passes every filter of the search criteria that is an
    /// IVideoObjectFilter. Matches are raised as OnMatch while the search runs, in the order of the
    /// search (newest first unless ascending), with the session id as the cookie, and are counted in
    /// MatchCount and in each device's report.
    /// </summary>
    public class VideoObjectSearcher : IDisposable
    {
        private readonly IVideoObjectSource videoObjectSource;
        private readonly object matchLock = new object();
        private List<IVideoObjectFilter> filters = new List<IVideoObjectFilter>();
        private SearchCriteria searchCriteria;
        private bool ascendingOrder;
        private Dictionary<DeviceId, int> deviceMatches = new Dictionary<DeviceId, int>();

        public VideoObjectSearcher()
            : this(new MetadataVideoObjectSource(new MetadataPlaybackReader()))
        {
        }

        public VideoObjectSearcher(IVideoObjectSource videoObjectSource)
        {
            this.videoObjectSource = videoObjectSource;
            this.videoObjectSource.OnObjectsFound += VideoObjectSource_OnObjectsFound;
        }

        public event EventHandler<VideoObjectsFoundEventArgs> OnMatch;

        /// <summary>
        /// The matches of the last search.
        /// </summary>
        public int MatchCount { get; private set; }

        public async Task<SearchReport> StartAsync(SearchParameters searchParameters, SearchCriteria searchCriteria, CancellationToken ct = default)
        {
            lock (matchLock)
            {
                this.searchCriteria = searchCriteria;
                filters = (searchCriteria?.Filters ?? Enumerable.Empty<SearchFilter>()).OfType<IVideoObjectFilter>().ToList();
                ascendingOrder = searchParameters.AscendingOrder;
                deviceMatches = new Dictionary<DeviceId, int>();
                MatchCount = 0;
            }

            SearchReport report = await videoObjectSource.StartAsync(searchParameters, ct);
            lock (matchLock)
            {
                foreach (KeyValuePair<DeviceId, int> matches in deviceMatches)
                {
                    if (report.DeviceReports.TryGetValue(matches.Key, out DeviceReport deviceReport))
                    {
                        deviceReport.MatchCount = matches.Value;
                    }
                }
            }

            return report;
        }

        private bool IsMatch(VideoObject videoObject)
        {
            return filters.All(f => f.IsMatch(videoObject, searchCriteria.GetFilterValues((SearchFilter)f)));
        }

        private void VideoObjectSource_OnObjectsFound(object sender, VideoObjectsFoundEventArgs e)
        {
            List<VideoObject> matches;
            lock (matchLock)
            {
                matches = e.VideoObjects.Where(IsMatch).ToList();
                matches.Sort((a, b) => ascendingOrder ? a.StartTimeUtc.CompareTo(b.StartTimeUtc) : b.StartTimeUtc.CompareTo(a.StartTimeUtc));
                MatchCount += matches.Count;
                foreach (VideoObject match in matches)
                {
                    deviceMatches[match.Id.DeviceId] = (deviceMatches.TryGetValue(match.Id.DeviceId, out int count) ? count : 0) + 1;
                }
            }

            if (matches.Any())
            {
                OnMatch?.Invoke(this, new VideoObjectsFoundEventArgs(matches, e.Cookie));
            }
        }

        public void Dispose()
        {
            videoObjectSource.OnObjectsFound -= VideoObjectSource_OnObjectsFound;
        }
    }
}
