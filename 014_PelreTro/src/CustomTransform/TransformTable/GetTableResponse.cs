/*
 * Reply to getTable, whose data carries the table id and base64 table.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class GetTableResponse : Response
    {
        [JsonProperty("data")]
        public GetTableData Data { get; set; }
    }

}
