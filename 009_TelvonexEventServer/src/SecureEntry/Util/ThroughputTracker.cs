using System;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Util
{
    /// <summary>
    /// Counts processed items and reports a telemetry event each time the running total crosses a
    /// new multiple of the threshold.
    /// </summary>
    internal class ThroughputTracker
    {
        /// <summary>
        /// The name of the data unit being tracked, only used for registering Telemetry events.
        /// </summary>
        private readonly string dataUnitName;

        /// <summary>
        /// The size of the count window, each multiple of this threshold given to the Add
        /// method will register a Telemetry event with a new averages count.
        /// </summary>
        private readonly int trackingCountThreshold;

        /// <summary>
        /// Used to keep track of the total amount of data counted
        /// during the lifetime of a ThroughputTracker instance.
        /// </summary>
        private int totalCount;

        /// <summary>
        /// Start time of this day used to calulate the average amount of data recieved per minute.
        /// </summary>
        private DateTime avgCalcWindowStartTime;
        /// <summary>
        /// Count used to calulate the average amount of data recieved per minute.
        /// </summary>
        private int avgCalcCount;

        /// <summary>
        /// Initialize a new throughput tracker.
        /// A new tracker must be initialized for each module implementing throughput tracking.
        /// </summary>
        public ThroughputTracker(string dataUnitName, int trackingCountThreshold)
        {
            this.dataUnitName = dataUnitName;
            this.trackingCountThreshold = trackingCountThreshold;
            // The first window starts at construction time, not midnight, so first-day averages
            // cover only the time since start.
            this.avgCalcWindowStartTime = DateTime.Now;
        }

        /// <summary>
        /// Add a count of some sort (number of events, event categories, states, etc.) to the sum count of data handled by Optimizer.
        /// Once a multiple of <see cref="trackingCountThreshold"/> is surpassed by the total count a telemetry event with average data count will be registered.
        /// </summary>
        public void Add(int count)
        {
            // Reset values when new day
            if (avgCalcWindowStartTime.Date != DateTime.Today)
            {
                // Later windows start at midnight, so per-minute averages count from the start of
                // the day.
                avgCalcWindowStartTime = DateTime.Today;
                avgCalcCount = 0;
            }

            // The total before this batch is needed to detect a crossed multiple. A single large
            // batch that skips several multiples still reports only once.
            var totalCountBeforeAdd = totalCount;
            // Count size of batch
            totalCount += count;
            avgCalcCount += count;

            // Log data throughput every N messages or if a new day has started when the avg calc count is a multiple of the amount of data to batch
            if (avgCalcCount >= trackingCountThreshold && totalCount / trackingCountThreshold != totalCountBeforeAdd / trackingCountThreshold)
            {
                // Calulate the time elapsed since the start of the average window
                var timeSinceWindowStart = DateTime.Now - avgCalcWindowStartTime;

                // Log data throughput
                Tracker.Instance.TrackEvent(dataUnitName + "s Processed", null, new Dictionary<string, double>() {
                        { "Total" + dataUnitName + "Count", totalCount },
                        { "Avg" + dataUnitName + "sPerMinute", avgCalcCount / timeSinceWindowStart.TotalMinutes }
                });
            }
        }

    }
}
