/*
 * Request payload naming the collection to retrieve, serialized as a single collection field.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Get
{
    [Localizable(false)]
    class CollectionBeginRequestData
    {
        [JsonProperty("collection")]
        public string Collection { get; }

        public CollectionBeginRequestData(string collection)
        {
            Collection = collection;
        }
    }
}
