/*
 * data object of a getTable reply: the table id and the table bytes as base64 text, which the
 * services decode.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class GetTableData
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("table")]
        public string TableDataBase64 { get; private set; }
    }
}
