/*
 * Door state list plus an optional timestamp that is normalized to UTC when the object is built.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class DoorState
    {
        [JsonProperty("states")]
        public List<string> States { get; }

        [JsonProperty("timestamp")]
        public DateTime? TimestampUtc
        {
            get => _timestamp;
        }

        private readonly DateTime? _timestamp;

        [JsonConstructor]
        public DoorState(List<string> states, DateTime? timestampUtc)
        {
            States = states;

            // A null timestamp stays null. A Local value is converted to UTC, and an Unspecified
            // value is rejected because ToUniversalTime would treat it as local time.
            if (timestampUtc != null)
            {
                if (timestampUtc.Value.Kind == DateTimeKind.Unspecified)
                {
                    throw new FormatException(nameof(timestampUtc));
                }

                _timestamp = timestampUtc.Value.ToUniversalTime();
            }
            else 
            {
                _timestamp = null;
            }
        }
    }
}
