/*
 * Access control event read from JSON, with required ids, a UTC timestamp and optional text and
 * related ids.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class Event
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("eventTypeId")]
        public string EventTypeId { get; }

        [JsonProperty("sourceOperationInstanceId")]
        public string SourceOperationInstanceId { get; }

        [JsonProperty("timeStamp")]
        public DateTime TimestampUtc { get; }

        [JsonProperty("message")]
        public string Message { get; }

        [JsonProperty("reason")]
        public string Reason { get; }

        [JsonProperty("relatedCredentialHolders")]
        public List<string> RelatedCredentialHolders { get; }

        [JsonProperty("relatedElementIds")]
        public List<string> RelatedElementIds { get; }

        [JsonConstructor]
        public Event(string id, string eventTypeId, string sourceOperationInstanceId, DateTime timeStamp,
            string message, string reason, List<string> relatedCredentialHolders, List<string> relatedElementIds)
        {
            // A null id, event type id or source instance id throws ArgumentException naming that
            // field.
            Id = id ?? throw new ArgumentException("id");
            EventTypeId = eventTypeId ?? throw new ArgumentException("eventTypeId");
            SourceOperationInstanceId = sourceOperationInstanceId ?? throw new ArgumentException("sourceOperationInstanceId");

            // A timestamp without a Kind is rejected instead of being read as local time; a Local
            // value such as 10:00 at +02:00 is stored as 08:00 UTC.
            if (timeStamp.Kind == DateTimeKind.Unspecified)
            {
                throw new FormatException("Kind in DateTime 'timeStamp' is unspecified");
            }

            TimestampUtc = timeStamp.ToUniversalTime();

            Message = message;
            Reason = reason;
            // Missing related lists become empty lists so callers can enumerate them without null
            // checks; Message and Reason may stay null.
            RelatedCredentialHolders = relatedCredentialHolders ?? new List<string>();
            RelatedElementIds = relatedElementIds ?? new List<string>();
        }
    }
}
