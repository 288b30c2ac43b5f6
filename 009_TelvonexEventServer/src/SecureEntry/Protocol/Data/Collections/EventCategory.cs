/*
 * Immutable event category with an id and a display name, which event types reference by id.
 */
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class EventCategory
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonConstructor]
        public EventCategory(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
