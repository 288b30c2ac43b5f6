/*
 * Acknowledgement payload whose id field carries a string ack id for received collection
 * resources.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Get
{
    [Localizable(false)]
    class CollectionResourcesAckData
    {
        [JsonProperty("id")]
        public string Id { get; }

        public CollectionResourcesAckData(string id)
        {
            Id = id;
        }
    }
}
