using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    /// <summary>
    /// Door controller entry; ParentId links it to its owning element in the fetched collection.
    /// </summary>
    class DoorController
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("parentId")]
        public string ParentId { get; }

        [JsonConstructor]
        public DoorController(string id, string name, string parentId)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
        }
    }
}
