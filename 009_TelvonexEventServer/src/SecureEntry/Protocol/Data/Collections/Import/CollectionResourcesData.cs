/*
 * Generic import payload holding a list of resources of type T and a string ack id; Json.NET fills
 * both through the marked constructor, and a missing list stays null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Import
{
    [Localizable(false)]
    class CollectionResourcesData<T>
    {
        [JsonProperty("resources")]
        public List<T> Resources { get; }

        [JsonProperty("ackId")]
        public string AckId { get; }

        [JsonConstructor]
        public CollectionResourcesData(List<T> resources, string ackId)
        {
            Resources = resources;
            AckId = ackId;
        }
    }
}
