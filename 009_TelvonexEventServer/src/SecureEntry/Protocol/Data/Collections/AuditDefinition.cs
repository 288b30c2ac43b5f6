/*
 * Immutable JSON model of one audit definition: an id, a message map keyed by string, and a
 * status, all set only through the constructor Json.NET calls when reading.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class AuditDefinition
    {
        [JsonConstructor]
        public AuditDefinition(string id, IDictionary<string, string> message, AuditStatus status)
        {
            Id = id;
            Message = message;
            Status = status;
        }

        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("message")]
        public IDictionary<string, string> Message { get; }
        [JsonProperty("status")]
        public AuditStatus Status { get; }
    }
}
