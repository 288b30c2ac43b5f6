/*
 * Outer JSON frame of every WebSocket message: a type naming the message, a context that pairs a
 * request with its replies, a status code and a free-form data payload.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data
{
    [Localizable(false)]
    internal class SecureEntryWsEnvelope
    {
        public SecureEntryWsEnvelope(string type, string context, object data)
        {
            Type = type;
            // A null context is stored as empty; envelopes built by this constructor start with an
            // empty code, which IsSuccess reads as success.
            Context = context ?? string.Empty;
            Code = string.Empty;
            Data = data;
        }

        [JsonConstructor]
        public SecureEntryWsEnvelope(string type, string context, string code, object data)
        {
            Type = type;
            Context = context ?? string.Empty;
            Code = code;
            Data = data;
        }

        [JsonProperty("type")]
        public string Type { get; }

        [JsonProperty("context")]
        public string Context { get; }

        [JsonProperty("code")]
        public string Code { get; }

        [JsonProperty("data")]
        public object Data { get; }
    }
}
