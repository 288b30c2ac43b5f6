/*
 * A data-contract record holding a door id, its list of state strings and a UTC timestamp; the
 * members are set only in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.EventServer.SecureEntry
{
    [DataContract]
    class DoorStateInfo
    {
        public DoorStateInfo(string doorId, List<string> doorStates, DateTime? timestampUtc)
        {
            DoorId = doorId;
            DoorStates = doorStates;
            // A null timestamp is stored as DateTime.MinValue, so the serialized value is never
            // null.
            TimestampUtc = timestampUtc ?? default(DateTime);
        }

        [DataMember]
        public string DoorId { get; private set; }

        [DataMember]
        public List<string> DoorStates { get; private set; }

        [DataMember]
        public DateTime TimestampUtc { get; private set; }
    }
}
