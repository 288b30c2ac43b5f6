/*
 * Immutable JSON model of one audit log entry, kept with its time converted to UTC; the
 * constructor rejects a null id or sid.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class AuditLog
    {
        [JsonConstructor]
        public AuditLog(string id, string sid, DateTime timeStamp, Dictionary<string, string> parameters)
        {
            _ = id ?? throw new ArgumentNullException(nameof(id));
            _ = sid ?? throw new ArgumentNullException(nameof(sid));
            // ToUniversalTime treats an Unspecified kind as local time, so only a Local or Utc
            // kind is accepted; e.g. a Local 10:00 at UTC+2 is stored as 08:00 UTC.
            if (timeStamp.Kind == DateTimeKind.Unspecified)
                throw new FormatException("Kind in DateTime 'timeStamp' is unspecified");

            Id = id;
            Sid = sid;
            TimestampUtc = timeStamp.ToUniversalTime();
            Parameters = parameters;
        }

        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("sid")]
        public string Sid { get; }
        [JsonProperty("timeStamp")]
        public DateTime TimestampUtc { get; }
        [JsonProperty("parameters")]
        public Dictionary<string, string> Parameters { get; }

    }
}
