/*
 * Import-side counterpart of the same-named Get request, with its constructor marked for Json.NET
 * deserialization.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Import
{
    [Localizable(false)]
    class CollectionBeginRequestData
    {
        [JsonProperty("collection")]
        public string Collection { get; }

        [JsonConstructor]
        public CollectionBeginRequestData(string collection)
        {
            Collection = collection;
        }
    }
}
