/*
 * Carries one JSON Patch operation, serialized under the keys op, path and value. ToString prints
 * the three parts on separate lines.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    [Localizable(false)]
    class JsonPatchOperation
    {
        public JsonPatchOperation(string operation, string endpoint, object serializedValue)
        {
            Operation = operation;
            Endpoint = endpoint;
            SerializedValue = serializedValue;
        }

        /// <summary>
        /// Operation and path are fixed once constructed; only the value can be replaced later.
        /// </summary>
        [JsonProperty("op")]
        public string Operation { get; private set; }

        [JsonProperty("path")]
        public string Endpoint { get; private set; }

        [JsonProperty("value")]
        public object SerializedValue { get; set; }

        public override string ToString()
        {
            return string.Format("Operation: {0}\nEndpoint: '{1}'\nValue: {2}", Operation, Endpoint, SerializedValue);
        }

    }
}
