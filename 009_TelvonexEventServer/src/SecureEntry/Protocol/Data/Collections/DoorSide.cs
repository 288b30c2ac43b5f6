using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    /// <summary>
    /// One side of a door, listed in Door.DoorSides.
    /// </summary>
    class DoorSide
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonConstructor]
        public DoorSide(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
