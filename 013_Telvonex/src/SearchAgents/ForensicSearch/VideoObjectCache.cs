/*
 * Caches video objects in 15-minute bins keyed by each object's start time, where each bin maps an
 * object id to its object, and keeps per-device object counts and per-device search reports
 * alongside. Adding an object looks for the same id in the two bins around its start time, merges
 * it with any match, and stores the result under the merged start time; only new ids raise the
 * count. Searches scan only the bins that overlap each requested device time range, then filter
 * and sort by start. Prune drops objects and report ranges for devices or times that are no longer
 * requested. Add, reset and prune share one lock, while reads and report updates do not take it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Util;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// Specialized cache based on object start-time since the search is better structured to use that when flitering per device etc
    /// </summary>
    internal class VideoObjectCache
    {
        /// <summary>
        /// Width of every bin; a bin index is a timestamp's ticks divided by this width.
        /// </summary>
        private readonly TimeSpan timeBinSize;
        /// <summary>
        /// Makes the remove, merge, re-add and count update in AddOrMergeIfExists one step with
        /// respect to Reset and Prune.
        /// </summary>
        private readonly object addLock = new object();
        /// <summary>
        /// Bin index to the objects whose StartTimeUtc falls in that bin, so each cached object
        /// sits in exactly one bin.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<SourceObjectId, VideoObject>> timeFrameBins = new ConcurrentDictionary<int, ConcurrentDictionary<SourceObjectId, VideoObject>>();
        /// <summary>
        /// Number of distinct cached objects per device; VideoObjectCount sums these values.
        /// </summary>
        private readonly ConcurrentDictionary<DeviceId, long> deviceObjectCounts = new ConcurrentDictionary<DeviceId, long>();

        /// <summary>
        /// Plain dictionary, locked only inside Reset and Prune.
        /// </summary>
        private readonly Dictionary<DeviceId, DeviceReport> deviceReports = new Dictionary<DeviceId, DeviceReport>();

        public VideoObjectCache()
        {
            // 15 minutes is 9,000,000,000 ticks.
            timeBinSize = TimeSpan.FromMinutes(15);
        }

        public long VideoObjectCount
        {
            get
            {
                return deviceObjectCounts.Values.Sum();
            }
        }

        public SearchReport SearchReport
        {
            get
            {
                var result = new SearchReport();

                // Only devices that have a report appear, and each report is filled in by
                // GetDeviceReport with the current object count.
                foreach (var deviceId in deviceReports.Keys)
                {
                    result.DeviceReports.Add(deviceId, GetDeviceReport(deviceId));
                }

                return result;
            }
        }

        public VideoObject AddOrMergeIfExists(VideoObject videoObject)
        {
            var didMerge = false;
            // Half a bin is 7.5 minutes; the two lookups below are exactly one bin width apart, so
            // they always hit two adjacent bins, one of which holds the start time.
            var halfBinOffset = new TimeSpan(timeBinSize.Ticks / 2);
            // Example: a start of 10:05 checks the 09:45 bin (via 09:57:30) and the 10:00 bin (via
            // 10:12:30), while a start of 10:10 checks the 10:00 and 10:15 bins.
            var startTimeBin = CalculateTimeBin(videoObject.StartTimeUtc - halfBinOffset);
            var endTimeBin = CalculateTimeBin(videoObject.StartTimeUtc + halfBinOffset);

            lock (addLock)
            {
                // TryRemove takes the old entry out so the merged object, whose start may be
                // earlier, can be stored in the bin of its own start.
                if (timeFrameBins.TryGetValue(startTimeBin, out var timeframeObjects) && timeframeObjects.TryRemove(videoObject.Id, out var existingObject))
                {
                    videoObject = MergeVideoObjects(existingObject, videoObject);
                    didMerge = true;
                }
                else if (timeFrameBins.TryGetValue(endTimeBin, out timeframeObjects) && timeframeObjects.TryRemove(videoObject.Id, out existingObject))
                {
                    videoObject = MergeVideoObjects(existingObject, videoObject);
                    didMerge = true;
                }

                // Fails when the id is already present in the bin of the stored object's start
                // time.
                if (!AddIfNotExist(videoObject))
                {
                    throw new Exception("Video object already exists in cache");
                }

                if (!didMerge)
                {
                    // A merge replaces one entry with one entry, so only a brand-new id raises the
                    // device count.
                    deviceObjectCounts.AddOrUpdate(videoObject.Id.DeviceId, 1, (k, v) => v + 1);
                }

                // After a merge this is the combined object, not the argument.
                return videoObject;
            }
        }

        public void Reset()
        {
            lock (addLock)
            {
                deviceReports.Clear();
                deviceObjectCounts.Clear();
                // Empties each bin dictionary before dropping the bin map itself.
                timeFrameBins.Values.ToList().ForEach(d => d.Clear());
                timeFrameBins.Clear();
            }
        }

        /// <summary>
        /// Repeated reports for the same device are combined with DeviceReport's + operator.
        /// </summary>
        public void AddDeviceReport(DeviceId deviceId, DeviceReport deviceReport)
        {
            if (deviceReports.ContainsKey(deviceId))
            {
                deviceReports[deviceId] += deviceReport;
            }
            else
            {
                deviceReports[deviceId] = deviceReport;
            }
        }

        public DeviceReport GetDeviceReport(DeviceId deviceId)
        {
            // ObjectCount is overwritten from the live device count on every call, and it falls
            // back to 0 when the device has no count; an unknown device gets a new default report.
            if (deviceReports.ContainsKey(deviceId))
            {
                var report = deviceReports[deviceId];
                if (deviceObjectCounts.TryGetValue(deviceId, out var deviceCount))
                {
                    report.ObjectCount = deviceCount;
                }
                else
                {
                    report.ObjectCount = 0;
                }
                return report;
            }
            else
            {
                return new DeviceReport();
            }
        }

        public IEnumerable<VideoObject> GetObjects(SearchParameters searchParameters)
        {
            var videoObjects = new List<VideoObject>();

            foreach (var deviceParameters in searchParameters.DeviceParameters)
            {
                foreach (var timeRange in deviceParameters.TimeRanges.Items)
                {
                    ConcurrentDictionary<SourceObjectId, VideoObject> timeFrameObjects;
                    // Both ends are inclusive bins; for example, a range of 10:05–10:40 scans the
                    // 10:00, 10:15 and 10:30 bins.
                    var startTimeBin = CalculateTimeBin(timeRange.From);
                    var endTimeBin = CalculateTimeBin(timeRange.To);

                    for (var timeBin = startTimeBin; timeBin <= endTimeBin; timeBin++)
                    {
                        if (timeFrameBins.TryGetValue(timeBin, out timeFrameObjects))
                        {
                            // The bins only narrow the scan, so each object is still checked
                            // against the device and the inclusive From/To bounds of its start
                            // time.
                            var matchingTimeFrameObjects = timeFrameObjects.Values.Where(v => v.Id.DeviceId == deviceParameters.DeviceId && v.StartTimeUtc >= timeRange.From && v.StartTimeUtc <= timeRange.To);
                            videoObjects.AddRange(matchingTimeFrameObjects);
                        }
                    }
                }
            }

            // Objects are ordered by start time only, ascending or descending as the parameters
            // request.
            if (searchParameters.AscendingOrder)
            {
                videoObjects.Sort((a, b) => a.StartTimeUtc.CompareTo(b.StartTimeUtc));
            }
            else
            {
                videoObjects.Sort((a, b) => b.StartTimeUtc.CompareTo(a.StartTimeUtc));
            }

            return videoObjects;
        }

        public void Prune(SearchParameters searchParameters)
        {
            lock (addLock)
            {
                // This count is kept only to report how many objects were removed in the debug
                // log.
                var countBeforePrune = VideoObjectCount;

                // Iterating over a copy lets deviceReports be changed inside the loop.
                foreach (var deviceReportEntry in deviceReports.ToList())
                {
                    var deviceId = deviceReportEntry.Key;
                    var deviceReport = deviceReportEntry.Value;
                    var deviceParameters = searchParameters.DeviceParameters.FirstOrDefault(p => deviceId == p.DeviceId);

                    if (deviceParameters == null)
                    {
                        //When device has been removed from search completely
                        RemoveObjects(deviceId);
                        deviceReports.Remove(deviceId);
                        deviceObjectCounts.TryRemove(deviceId, out _);
                    }
                    else
                    {
                        //When device timerange has changed
                        var pruneRanges = deviceReport.SearchedRanges - deviceParameters.TimeRanges;

                        // pruneRanges holds the searched ranges that are no longer requested; only
                        // this device's objects that start inside them are removed.
                        RemoveObjects(deviceId, pruneRanges);

                        // Both recorded ranges shrink by the pruned part, so the report matches
                        // what remains cached.
                        deviceReport.SearchedRanges -= pruneRanges;
                        deviceReport.DataRanges -= pruneRanges;
                    }
                }

                var removedObjects = countBeforePrune - VideoObjectCount;

                if (removedObjects != 0)
                {
                    Log.Debug($"Cached pruned (removed: {removedObjects}, remaining: {VideoObjectCount})");
                }
            }
        }

        private bool AddIfNotExist(VideoObject videoObject)
        {
            var timeBin = CalculateTimeBin(videoObject.StartTimeUtc);
            // Bins are created on demand and are removed only by Reset, even after pruning has
            // left them empty.
            var objects = timeFrameBins.GetOrAdd(timeBin, t => new ConcurrentDictionary<SourceObjectId, VideoObject>());

            return objects.TryAdd(videoObject.Id, videoObject);
        }

        private void RemoveObjects(DeviceId deviceId, TimeRangeCollection timeRangesToPrune = null)
        {
            if (timeRangesToPrune == null)
            {
                // A null argument means the whole time axis, which removes every object of the
                // device.
                timeRangesToPrune = new TimeRangeCollection(DateTime.MinValue.ToUniversalTime(), DateTime.MaxValue.ToUniversalTime());
            }

            foreach (var timeBinEntry in timeFrameBins)
            {
                var timeBin = timeBinEntry.Key;
                var binRange = GetBinTimeRange(timeBin);

                // An overlap test on inclusive ranges skips bins that cannot hold affected
                // objects; the Contains check then tests each object's start time.
                if (timeRangesToPrune.Items.Any(tr => tr.From <= binRange.To && tr.To >= binRange.From))
                {
                    //the timeFramBin is in the pruning ranges
                    var timeBinObjects = timeBinEntry.Value;
                    var objectsToPrune = timeBinObjects
                        .Where(v => v.Key.DeviceId == deviceId)
                        .Where(v => timeRangesToPrune.Contains(v.Value.StartTimeUtc))
                        .ToList();
                    objectsToPrune.ForEach(v => timeBinObjects.TryRemove(v.Key, out _));

                    if (deviceObjectCounts.ContainsKey(deviceId))
                    {
                        // The count is lowered per bin by the number of entries that were
                        // collected for removal.
                        deviceObjectCounts[deviceId] -= objectsToPrune.Count();
                    }
                }
            }
        }

        private int CalculateTimeBin(DateTime objectStartTime)
        {
            // The result is the integer division of the ticks cast to int; for example, 10:05
            // falls in the same bin as 10:00, while 10:15 starts the next bin.
            return (int)(objectStartTime.Ticks / timeBinSize.Ticks);
        }

        private TimeRange GetBinTimeRange(int value)
        {
            var from = new DateTime(value * timeBinSize.Ticks, DateTimeKind.Utc);
            // The end is one tick before the next bin starts, so bin ranges meet without
            // overlapping.
            return new TimeRange(from, from + timeBinSize - TimeSpan.FromTicks(1));
        }

        private VideoObject MergeVideoObjects(VideoObject v1, VideoObject v2)
        {
            ObjectTrackingInfo trackingInfo;
            // When both objects carry tracking info, the merge takes the enclosing rectangle of
            // both Habitats and adds their travel distances and bounding-box sequences; otherwise
            // it keeps whichever one is non-null, or null.
            if ((v1.ObjectTrackingInfo != null) && (v2.ObjectTrackingInfo != null))
            {
                trackingInfo = new ObjectTrackingInfo(
                    new Rectangle(
                        Math.Min(v1.ObjectTrackingInfo.Habitat.Left, v2.ObjectTrackingInfo.Habitat.Left),
                        Math.Min(v1.ObjectTrackingInfo.Habitat.Top, v2.ObjectTrackingInfo.Habitat.Top),
                        Math.Max(v1.ObjectTrackingInfo.Habitat.Right, v2.ObjectTrackingInfo.Habitat.Right),
                        Math.Max(v1.ObjectTrackingInfo.Habitat.Bottom, v2.ObjectTrackingInfo.Habitat.Bottom)
                    ),
                    v1.ObjectTrackingInfo.TravelDistance + v2.ObjectTrackingInfo.TravelDistance,
                    v1.ObjectTrackingInfo.BoundingBoxSequence + v2.ObjectTrackingInfo.BoundingBoxSequence
                );
            }
            else if (v1.ObjectTrackingInfo != null)
            {
                trackingInfo = v1.ObjectTrackingInfo;
            }
            else
            {
                trackingInfo = v2.ObjectTrackingInfo;
            }

            // Class and colors come from the longer-lasting object, and a tie favours v2, the
            // incoming object.
            var objectClassType = (v1.Duration > v2.Duration) ? v1.ObjectClassType : v2.ObjectClassType;
            var colorDescriptors = (v1.Duration > v2.Duration) ? v1.ColorDescriptors : v2.ColorDescriptors;

            // The result keeps v1's id and DateTimeKind and uses the earliest start, the latest
            // end and the earliest highlight time.
            return new VideoObject(
                v1.Id,
                new DateTime(Math.Min(v1.StartTimeUtc.Ticks, v2.StartTimeUtc.Ticks), v1.StartTimeUtc.Kind),
                new DateTime(Math.Max(v1.EndTimeUtc.Ticks, v2.EndTimeUtc.Ticks), v1.EndTimeUtc.Kind),
                new DateTime(Math.Min(v1.HighlightTimeUtc.Ticks, v2.HighlightTimeUtc.Ticks), v1.HighlightTimeUtc.Kind),
                objectClassType,
                trackingInfo,
                colorDescriptors
            );
        }
    }
}
