/*
 * Holds the audit definitions read from the JSON key "audit"; Json.NET passes the list to the
 * constructor, and nothing here checks it for null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class AuditDefinitionContainer
    {
        [JsonConstructor]
        public AuditDefinitionContainer(List<AuditDefinition> items)
        {
            Items = items;
        }

        [JsonProperty("audit")]
        public List<AuditDefinition> Items { get; }
    }
}
