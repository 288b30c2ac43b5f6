/*
 * Import-side acknowledgement carrying a string id, with its constructor marked so Json.NET can
 * build it from JSON.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Import
{
    [Localizable(false)]
    class CollectionResourcesAckData
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonConstructor]
        public CollectionResourcesAckData(string id)
        {
            Id = id;
        }
    }
}
