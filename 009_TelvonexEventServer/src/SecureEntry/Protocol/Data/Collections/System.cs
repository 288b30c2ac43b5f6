using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    /// <summary>
    ///     Contains information about the system.
    /// </summary>
    class System
    {
        /// <summary>
        /// Only the id of the system is read.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; }

        /// <summary>
        ///     Constructor used by Json.NET
        /// </summary>
        [JsonConstructor]
        public System(string id)
        {
            Id = id;
        }

    }
}
