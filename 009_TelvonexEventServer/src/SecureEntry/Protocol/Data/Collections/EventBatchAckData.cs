/*
 * Acknowledgement for an event batch, carrying that batch's integer ack id.
 */
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{ 
    class EventBatchAckData
    {
        [JsonProperty("ackId")]
        public int AckId { get; }

        public EventBatchAckData(int ackId)
        {
            AckId = ackId;
        }
    }
}
