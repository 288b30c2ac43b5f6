/*
 * Buffers licence-plate events per device so that repeated reads of one vehicle produce a single
 * match. For Cammra and Lpr topics, events that share a carID collapse into one best guess per
 * group, and an ungrouped event is queued only if its plate text is not already queued. Each
 * device queue holds at most LookAhead items: the oldest is released on overflow, and the rest are
 * released once the base search in StartAsync finishes. A released item goes to the first event
 * rule it matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Metadata;
using VideoOS.Platform;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// Bundles an event with the device and cookie it arrived with, so SendMatch can still receive
    /// them after the item leaves the queue.
    /// </summary>
    internal class LpvMetadataQueueItem
    {
        public LpvMetadataQueueItem(SimpleEvent simpleEvent, Item source, object cookie)
        {
            SimpleEvent = simpleEvent;
            Source = source;
            Cookie = cookie;
        }

        public SimpleEvent SimpleEvent { get; }

        public Item Source { get; }

        public object Cookie { get; }
    }

    internal class LpvMetadataSearcher : MetadataSearcher
    {
        /// <summary>
        /// Maximum number of events held per device queue; with the default of 20, the 21st event
        /// forces the oldest one out for release.
        /// </summary>
        public int LookAhead { get; set; } = 20;

        /// <summary>
        /// Per device, maps a carID group to the latest event seen for it; that event's Timestamp
        /// is set to the group's earliest one.
        /// </summary>
        private Dictionary<FQID, Dictionary<int, LpvMetadataQueueItem>> bestGuesses =
            new Dictionary<FQID, Dictionary<int, LpvMetadataQueueItem>>();

        private Dictionary<FQID, Queue<LpvMetadataQueueItem>> eventQueue =
            new Dictionary<FQID, Queue<LpvMetadataQueueItem>>();

        /// <summary>
        /// Both dictionaries need an entry for every device before the base search starts, because
        /// HandleSimpleEvent indexes them by source FQID. After the base call returns, each queue
        /// is drained so that held-back items are still released.
        /// </summary>
        public override async Task StartAsync(
            IEnumerable<Item> deviceItemList,
            SearchParameters searchParameters,
            CancellationToken ct = default(CancellationToken))
        {
            this.eventQueue.Clear();
            this.bestGuesses.Clear();
            foreach (var device in deviceItemList)
            {
                this.eventQueue[device.FQID] = new Queue<LpvMetadataQueueItem>();
                this.bestGuesses[device.FQID] = new Dictionary<int, LpvMetadataQueueItem>();
            }
            await base.StartAsync(deviceItemList, searchParameters, ct);
            foreach (var device in deviceItemList)
            {
                while (eventQueue[device.FQID].Any())
                {
                    this.DequeueEvent(device.FQID);
                }
            }
        }

        private bool parseError = false;

        protected override void HandleMetadata(string metadata, DateTime timestamp, Item source, object cookie)
        {
            try
            {
                base.HandleMetadata(metadata, timestamp, source, cookie);
            }
            catch (XmlException e)
            {
                // Only the first XML parse failure is logged for the lifetime of the instance;
                // later failures are swallowed and the flag is never cleared.
                if (!this.parseError)
                {
                    Log.Error("Error when parsing metadata", e);
                }
                this.parseError = true;
            }
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            var item = new LpvMetadataQueueItem(simpleEvent, source, cookie);
            if (!this.UseQueue(simpleEvent))
            {
                this.SendIfMatch(item);
                return;
            }

            // An event without a parsable carID yields -1 and falls through to the plate-text
            // path.
            var ffGroupId = this.GetFfGroupId(simpleEvent);
            var ffGroupLp = this.GetFfGroupLp(simpleEvent);
            if (ffGroupId > -1)
            {
                this.eventQueue[source.FQID].Enqueue(item);
                // Replaces the best guess with the newer event but keeps the group's earliest
                // timestamp. Example: group 5 events at t1, t2 and t3 leave the t3 event as best
                // guess with Timestamp t1. The queued item shares the same SimpleEvent object, so
                // its timestamp changes too.
                if (!this.bestGuesses[source.FQID].ContainsKey(ffGroupId) ||
                    this.bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp < simpleEvent.Timestamp)
                {
                    var firstSeen = this.bestGuesses[source.FQID].ContainsKey(ffGroupId)
                        ? this.bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp
                        : simpleEvent.Timestamp;
                    this.bestGuesses[source.FQID][ffGroupId] = item;
                    item.SimpleEvent.Timestamp = firstSeen;
                }

                // For an event that arrives out of order with an older time, the best guess keeps
                // its event but moves its timestamp back to that time.
                if (this.bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp > simpleEvent.Timestamp)
                {
                    this.bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp = simpleEvent.Timestamp;
                }
            }
            else if (!string.IsNullOrEmpty(ffGroupLp) && !this.IsLpInQueue(simpleEvent, source.FQID))
            {
                // An ungrouped event whose text equals that of any queued item, grouped ones
                // included, is not enqueued.
                this.eventQueue[source.FQID].Enqueue(item);
            }

            while (this.eventQueue[source.FQID].Count > this.LookAhead)
            {
                this.DequeueEvent(source.FQID);
            }
        }

        private void DequeueEvent(FQID fqid)
        {
            var item = this.eventQueue[fqid].Dequeue();
            var firstId = this.GetFfGroupId(item.SimpleEvent);
            if (firstId > -1)
            {
                ///When ff finishes, send event
                if (!this.eventQueue[fqid].Any(e => this.GetFfGroupId(e.SimpleEvent) == firstId))
                {
                    // A grouped item is released only when no later queued item shares its carID,
                    // and then the group's best guess is sent instead of the item itself.
                    this.SendIfMatch(this.bestGuesses[fqid][firstId]);
                    this.bestGuesses[fqid].Remove(firstId);
                }
            }
            else
            {
                ///When event is not dublicated, and no ff is running, send it
                if (!this.IsLpInQueue(item.SimpleEvent, fqid))
                {
                    // Sent only if no remaining queued item has the same plate text, so among
                    // items with equal text only the last one queued is released.
                    this.SendIfMatch(item);
                }
            }
        }

        /// <summary>
        /// Rules are tried in order and at most one match is sent; an event that matches no rule is
        /// discarded.
        /// </summary>
        private void SendIfMatch(LpvMetadataQueueItem item)
        {
            foreach (EventRule rule in EventRules)
            {
                if (rule.Match(item.SimpleEvent))
                {
                    SendMatch(item.SimpleEvent, item.Source, rule, item.Cookie);
                    return;
                }
            }
        }

        /// <summary>
        /// The topic must equal an acap's EventTopic exactly; an unknown topic is not queued.
        /// </summary>
        private bool UseQueue(SimpleEvent simpleEvent)
        {
            var acap = LpvAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(simpleEvent.Topic));
            return acap != null && (acap.DataSourceType == DataSourceType.Cammra ||
                                    acap.DataSourceType == DataSourceType.Lpr);
        }

        private bool IsLpInQueue(SimpleEvent item, FQID fqid)
        {
            return eventQueue[fqid].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(item));
        }

        /// <summary>
        /// Example: carID "42" gives 42, while a missing or non-numeric carID gives -1, and the
        /// non-numeric case is also reported to the tracker. Callers test for &gt; -1, so a
        /// negative carID also counts as ungrouped.
        /// </summary>
        private int GetFfGroupId(SimpleEvent ffGroupEvent)
        {
            var carId = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            int intCarId;
            if (carId != null)
            {
                try
                {
                    intCarId = int.Parse(carId.Value);
                }
                catch (FormatException e)
                {
                    Tracker.Instance.TrackError("FF group carID could not be parsed.", e);
                    intCarId = -1;
                }
            }
            else
            {
                return -1;
            }

            return intCarId;
        }

        /// <summary>
        /// Returns empty when there is no "text" item; IsLpInQueue compares these strings, so two
        /// events without text count as equal.
        /// </summary>
        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            var lp = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text");
            return lp != null ? lp.Value : string.Empty;
        }
    }
}
