/*
 * Batch wrapper for door state events; a missing states list throws ArgumentException, so an empty
 * batch has to arrive as an empty list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class DoorStateEventBatchData
    {
        [JsonProperty("states")]
        public List<DoorStateEvent> States { get; }

        [JsonConstructor]
        public DoorStateEventBatchData(List<DoorStateEvent> states)
        {
            States = states ?? throw new ArgumentException(nameof(States));
        }
    }
}
