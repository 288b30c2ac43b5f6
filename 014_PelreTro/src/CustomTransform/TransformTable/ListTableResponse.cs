/*
 * Reply to listTables, whose data holds the list of table descriptions.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class ListTableResponse : Response
    {
        [JsonProperty("data")]
        public ListTableData Data { get; set; }
    }
}
