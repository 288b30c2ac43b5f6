/*
 * JSON wrapper whose events key holds the event type definitions, stored without validation.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class EventTypesContainer
    {
        [JsonProperty("events")]
        public List<EventType> Events { get; }

        [JsonConstructor]
        public EventTypesContainer(List<EventType> events)
        {
            Events = events;
        }
    }
}
