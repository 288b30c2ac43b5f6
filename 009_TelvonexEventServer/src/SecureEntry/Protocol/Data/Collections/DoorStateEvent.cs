/*
 * Door state change received from the service. Its id, event type id and door id are required, and
 * the constructor throws ArgumentException if any of them is null. The timestamp passes through a
 * converter that turns an empty string into null, and unlike DoorState it is kept as given, with
 * no Kind check or UTC conversion.
 */
using Telvonex.OptimizerCommon.Persistence.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class DoorStateEvent
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("Event_type")]
        public string EventTypeId { get; }

        [JsonProperty("door")]
        public string DoorId { get; }

        [JsonProperty("states")]
        public List<string> States { get; }

        [JsonProperty("timeStamp")]
        [JsonConverter(typeof(EmptyStringToNullableDateTimeJsonConverter), true)]
        public DateTime? TimestampUtc { get; }


        [JsonConstructor]
        public DoorStateEvent(string id, string eventTypeId, string doorId, List<string> states,
            DateTime? timestampUtc)
        {
            Id = id ?? throw new ArgumentException("id");
            EventTypeId = eventTypeId ?? throw new ArgumentException("eventTypeId");
            DoorId = doorId ?? throw new ArgumentException("doorId");
            States = states;
            TimestampUtc = timestampUtc;
        }
    }
}
