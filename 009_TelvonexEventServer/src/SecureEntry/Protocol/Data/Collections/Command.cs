/*
 * Immutable JSON model of a command: its id, display name and the ids of the categories it belongs
 * to, read from the key "categories" into CategoryIds.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class Command
    {
        [JsonConstructor]
        public Command(string id, string name, List<string> categories)
        {
            Id = id;
            Name = name;
            CategoryIds = categories;
        }

        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("name")]
        public string Name { get; }
        [JsonProperty("categories")]
        public List<string> CategoryIds { get; }
    }
}
