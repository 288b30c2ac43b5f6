/*
 * Event type definition whose category ids refer to EventCategory ids; the configuration build
 * compares SourceType to assign the type to door controller or door element types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class EventType
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("categories")]
        public List<string> CategoryIds { get; }

        [JsonProperty("sourceType")]
        public string SourceType { get; }

        [JsonConstructor]
        public EventType(string id, string name, List<string> categories, string sourceType)
        {
            Id = id;
            Name = name;
            CategoryIds = categories;
            SourceType = sourceType;
        }
    }
}
