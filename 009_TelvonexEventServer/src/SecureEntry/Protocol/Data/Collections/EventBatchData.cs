/*
 * Batch of events with an integer ack id; neither field is validated, so Events may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class EventBatchData
    {
        [JsonProperty("events")]
        public List<Event> Events { get; }

        [JsonProperty("ackId")]
        public int AckId { get; }

        [JsonConstructor]
        public EventBatchData(List<Event> events, int ackId)
        {
            Events = events;
            AckId = ackId;
        }
    }
}
