/*
 * Body of a getTable call: the base apiVersion, context and method fields plus a params object
 * holding the wanted table id. It serializes as
 * {"apiVersion":..,"context":..,"method":"getTable","params":{"id":..}}.
 */
using Newtonsoft.Json;
using System;

namespace CustomTransform.TransformTable
{
    public class GetTableRequest : Request
    {
        public GetTableRequest(Version apiVersion, string context, string method, string id)
            : base(apiVersion, context, method)
        {
            this.Params = new GetTableRequestParams();
            this.Params.Id = id;
        }

        [JsonProperty("params")]
        public GetTableRequestParams Params { get; set; }
    }

    /// <summary>
    /// Nested params object, so the id is sent under params.id and not at the top level.
    /// </summary>
    public class GetTableRequestParams
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
