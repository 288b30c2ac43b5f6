/*
 * Id and readable description of one transform table. ListTables returns these, and GetTable reads
 * only the Id back.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class TableDescription
    {
        public TableDescription(string id, string description)
        {
            Id = id;
            Description = description;
        }

        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("description")]
        public string Description { get; private set; }
    }
}
