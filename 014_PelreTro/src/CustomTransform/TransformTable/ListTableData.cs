/*
 * data object of a listTables reply; its items array becomes the table descriptions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace CustomTransform.TransformTable
{
    public class ListTableData
    {
        [JsonProperty("items")]
        public List<TableDescription> TableDescriptionList { get; set; }
    }
}
