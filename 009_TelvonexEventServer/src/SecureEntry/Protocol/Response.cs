/*
 * Wraps an envelope's raw data and code; a missing code becomes an empty string, so Code is never
 * null.
 */
using Newtonsoft.Json.Linq;
using Telvonex.EventServer.SecureEntry.Protocol.Data;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class Response
    {
        private object data;

        public Response(object data, string code = null)
        {
            this.data = data;
            Code = code == null ? string.Empty : code;
        }

        public string Code { get; }

        public T GetData<T>()
        {
            // Data must be a JObject; anything else turns the cast into null and makes the call
            // throw.
            return (data as JObject).ToObject<T>();
        }
    }
}
