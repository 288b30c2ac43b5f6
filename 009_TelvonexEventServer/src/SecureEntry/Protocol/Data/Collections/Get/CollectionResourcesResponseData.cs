/*
 * Generic payload holding a list of resources of any type T together with a string ack id; the
 * list is stored without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Get
{
    [Localizable(false)]
    class CollectionResourcesResponseData<T>
    {
        [JsonProperty("resources")]
        public List<T> Resources { get; }

        [JsonProperty("ackId")]
        public string AckId { get; }

        public CollectionResourcesResponseData(List<T> resources, string ackId)
        {
            Resources = resources;
            AckId = ackId;
        }
    }
}
