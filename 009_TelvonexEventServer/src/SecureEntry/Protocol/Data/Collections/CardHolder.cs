/*
 * JSON model of a card holder with id, name, a string property map and a picture held as a Base64
 * string under the key "picture".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class CardHolder
    {
        /// <summary>
        /// Leaves every property null, since the getters have no setters and only the other
        /// constructor assigns them.
        /// </summary>
        public CardHolder()
        {
            // In case a default constructor is needed
        }

        [JsonConstructor]
        public CardHolder(string id, string name, Dictionary<string, string> properties, string picture)
        {
            Id = id;
            Name = name;
            Properties = properties;
            PictureBase64Encoded = picture;
        }

        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("name")]
        public string Name { get; }
        [JsonProperty("properties")]
        public Dictionary<string, string> Properties { get; }
        [JsonProperty("picture")]
        public string PictureBase64Encoded { get; }
    }
}
