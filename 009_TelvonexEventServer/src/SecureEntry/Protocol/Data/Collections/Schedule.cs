using Newtonsoft.Json;
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class Schedule
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("iCal")]
        public string Calendar { get; }

        /// <summary>
        ///     Constructor used by Json.NET
        /// </summary>
        [JsonConstructor]
        public Schedule(string id, string calendar)
        {
            Id = id;

            // Always use \n as new line, regardless of OS
            Calendar = calendar.Replace(Environment.NewLine, "\n");
        }

    }
}
