using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    /// <summary>
    /// Handles searching of LP events for FF Group/Cammra/CammraAI and Vaxtor. The major part of the class is taking care of
    /// making the results chronological, ensuring that both the best guess for the respective found carId:s and that Free Flow LP events are
    /// only outputted when no other matches are expected. The sorting it self is the computer industry version of "First
    /// in First out", while times are continually updated in the queue.<br/>
    /// Also outputs variables for which acaps where found.<br/>
    /// Note: See VideoObjectSearcher for more info on searchers in this assembly.
    /// </summary>
    public class LpvEventSearcher : EventSearcher
    {
        /// <summary>
        /// Per device, once more than this many events are queued the oldest are dequeued, so a
        /// carId is resolved only within this window.
        /// </summary>
        public const int LookAheadBufferCount = 50;

        [Localizable(false)] private const string NewLprEventTopicRoot = "tnsaxis:CameraApplicationPlatform/LPR.";

        private readonly bool isLive;
        private List<AcapDefinition> acapList;

        /// <summary>
        /// Used as a concurrent set; the byte value is ignored.
        /// </summary>
        private readonly ConcurrentDictionary<AcapType, byte> acapsFound =
            new ConcurrentDictionary<AcapType, byte>();

        private Dictionary<FQID, Dictionary<ulong, EventQueueItem>> bestGuesses =
            new Dictionary<FQID, Dictionary<ulong, EventQueueItem>>();

        private ConcurrentDictionary<FQID, Queue<EventQueueItem>> eventQueue =
            new ConcurrentDictionary<FQID, Queue<EventQueueItem>>();

        public LpvEventSearcher(IMetadataReader metadataReader, bool isLive, List<AcapDefinition> acapList) : base(metadataReader)
        {
            this.acapList = acapList;
            this.isLive = isLive;
        }

        public IReadOnlyList<AcapType> AcapsFound => acapsFound.Keys.ToList();

        public override async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            // Queues and best guesses are reset per search and created for every searched device,
            // since later lookups index them without checking.
            eventQueue.Clear();
            bestGuesses.Clear();
            foreach (Item device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                eventQueue[device.FQID] = new Queue<EventQueueItem>();
                bestGuesses[device.FQID] = new Dictionary<ulong, EventQueueItem>();
            }

            SearchReport report = await base.StartAsync(searchParameters, ct);
            // After a normal finish the queues are drained so that events still held in the buffer
            // are sent; a cancelled search drops them.
            if (!ct.IsCancellationRequested)
            {
                foreach (Item device in searchParameters.DeviceParameters.Select(d => d.Device))
                {
                    while (eventQueue[device.FQID].Any())
                    {
                        DequeueEvent(device.FQID);
                    }
                }
            }

            return report;
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            EventQueueItem item = new EventQueueItem(simpleEvent, source, cookie);
            AcapType acap = GetAcap(simpleEvent);
            // Events whose topic matches no configured acap are ignored and not counted in
            // AcapsFound.
            if (acap == AcapType.Unknown)
            {
                return;
            }

            acapsFound.TryAdd(acap, 0);
            ulong? carId = GetCarId(simpleEvent);

            switch (acap)
            {
                case AcapType.Alpv:
                    // Alpv events with a carId go through the best-guess queue; those without are
                    // sent at once.
                    if (carId != null)
                    {
                        QueueItem(item, carId);
                    }
                    else
                    {
                        SendIfMatch(item);
                    }

                    break;

                case AcapType.FfGroup:
                case AcapType.FfGroupCammra:
                case AcapType.FfGroupCammraAi:
                    QueueItem(item, carId);
                    break;

                case AcapType.Vaxtor:
                    SendIfMatch(item);
                    break;
            }
        }

        /// <summary>
        /// Sends the item on if in live mode. Otherwise, puts it into the queue and checks if an older item is ready to be
        /// sent. "Ready" means that it already has been decided which match is the best guess out of all in the queue.
        /// Also decides when regular Free Flow events can be sent due to the risk that the GUI thinks a LP is complete
        /// before a more detailed result comes in with Group/Cammra/CammraAI.
        /// </summary>
        /// <param name="item">Event item to put in the queue.</param>
        /// <param name="carId">The carId of the item.</param>
        private void QueueItem(EventQueueItem item, ulong? carId)
        {
            if (isLive)
            {
                SendIfMatch(item);
                return;
            }

            SimpleEvent simpleEvent = item.SimpleEvent;
            FQID fqid = item.Device.FQID;
            // A non-empty "text" item marks a Free Flow event without a carId; events without a
            // carId and without text are dropped.
            bool isUndetailedFfEvent = !string.IsNullOrEmpty(GetFfGroupLp(simpleEvent));
            if (carId != null)
            {
                eventQueue[fqid].Enqueue(item);
                UpdateBestGuesses(item, carId.Value);
            }
            else if (isUndetailedFfEvent && !IsLpInQueue(simpleEvent, fqid))
            {
                eventQueue[fqid].Enqueue(item);
            }

            while (eventQueue[fqid].Count > LookAheadBufferCount)
            {
                DequeueEvent(fqid);
            }
        }

        /// <summary>
        /// Updates bestGuesses with the preferred item for its carId so far. Items with the new LPR topic are
        /// preferred, and the best guess always carries the earliest device time seen for the carId.
        /// </summary>
        /// <param name="queueItem">The queued event item</param>
        /// <param name="carId">The carId for the event</param>
        private void UpdateBestGuesses(EventQueueItem queueItem, ulong carId)
        {
            FQID fqid = queueItem.Device.FQID;

            // Only the first item seen for a carId is stored directly; later ones may replace it.
            if (bestGuesses[fqid].TryGetValue(carId, out EventQueueItem oldQueueItem))
            {
                // Keeps the earlier of the two device times.
                DateTime newDateTime = queueItem.SimpleEvent.DeviceUtcTime < oldQueueItem.SimpleEvent.DeviceUtcTime
                    ? queueItem.SimpleEvent.DeviceUtcTime : oldQueueItem.SimpleEvent.DeviceUtcTime;

                // Once a new-topic item is the best guess it is never replaced, only its time is
                // lowered.
                if (!oldQueueItem.SimpleEvent.Topic.StartsWith(NewLprEventTopicRoot))
                {
                    // An old-topic guess is replaced by a new-topic item, or by an item whose own
                    // time is later.
                    if (queueItem.SimpleEvent.Topic.StartsWith(NewLprEventTopicRoot) ||
                        queueItem.SimpleEvent.DeviceUtcTime != newDateTime)
                    {
                        bestGuesses[fqid][carId] = queueItem;
                    }
                }

                // This writes into the stored event itself, so the best guess is reported with the
                // earliest time of its carId.
                bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime = newDateTime;
            }
            else
            {
                bestGuesses[fqid][carId] = queueItem;
            }
        }

        /// <summary>
        /// Removes first item in queue from queue. For items with carId (read Group/Cammra/CammraAI) only the best
        /// guess is passed on, the rest are discarded. For events without carId instead the Free Flow LPs that are
        /// currently registered in queue will result in not passing on the event. These events will instead be passed on
        /// when the current instance of the LP is out of the queue.
        /// </summary>
        /// <param name="fqid">The fqid for the device the event originates from.</param>
        private void DequeueEvent(FQID fqid)
        {
            Queue<EventQueueItem> deviceEventQueue = eventQueue[fqid];
            EventQueueItem eventItem = deviceEventQueue.Dequeue();

            ulong? firstId = GetCarId(eventItem.SimpleEvent);
            if (firstId != null)
            {
                //If self is only occurrence of the carId in queue, send on the best guess
                if (!deviceEventQueue.Any(e => GetCarId(e.SimpleEvent) == firstId))
                {
                    SendIfMatch(bestGuesses[fqid][firstId.Value]);
                    bestGuesses[fqid].Remove(firstId.Value);
                }
            }
            else if (!IsLpInQueue(eventItem.SimpleEvent, fqid))
            {
                SendIfMatch(eventItem);
            }
        }

        private void SendIfMatch(EventQueueItem item)
        {
            // Only the first matching rule sends the event, so rule order decides which rule is
            // reported.
            foreach (EventRule rule in EventRules)
            {
                if (rule.Match(item.SimpleEvent, new DeviceId(item.Device)))
                {
                    long? id = null;
                    ulong? carId = GetCarId(item.SimpleEvent);
                    if (carId.HasValue)
                    {
                        // Combines device and carId into one id, so readings of the same car from
                        // one device share an id; unchecked long arithmetic may wrap.
                        id = -1566858642L;
                        id = id * -1521134295L + item.Device.GetHashCode();
                        id = id * -1521134295L + (long)carId.Value;
                    }

                    SendMatch(item.SimpleEvent, item.Device, rule, item.Cookie, id);
                    return;
                }
            }
        }

        /// <summary>
        /// Two events both without a "text" item compare equal here, since each yields an empty
        /// string.
        /// </summary>
        private bool IsLpInQueue(SimpleEvent item, FQID fqid) => eventQueue[fqid].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(item));

        /// <summary>
        /// The first definition with an exactly equal topic wins; with no match the event is
        /// Unknown.
        /// </summary>
        private AcapType GetAcap(SimpleEvent simpleEvent) =>
            acapList.FirstOrDefault(a => a.EventTopic.Equals(simpleEvent.Topic))?.AcapType ?? AcapType.Unknown;


        [Localizable(false)]
        private ulong? GetCarId(SimpleEvent simpleEvent)
        {
            SimpleItem item = simpleEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            if (item != null)
            {
                if (ulong.TryParse(item.Value, out ulong result))
                {
                    return result;
                }

                // An unparsable carId is logged and treated as absent, so the event is handled as
                // having no carId.
                Tracker.Instance.TrackError("CarId Parsing Error", null, "Value=" + item.Value);
            }

            return null;
        }

        [Localizable(false)]
        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            SimpleItem item = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text");
            return item != null ? item.Value : string.Empty;
        }

        [Localizable(false)]
        private string GetVaxtorLp(SimpleEvent vaxtorEvent)
        {
            SimpleItem item = vaxtorEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "plate");
            return item != null ? item.Value : string.Empty;
        }
    }
}
