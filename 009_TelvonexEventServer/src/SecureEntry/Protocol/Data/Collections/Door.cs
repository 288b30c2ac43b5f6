/*
 * Immutable door record read from JSON, holding its parent id, supported command ids, door sides
 * and current state; the configuration fetch takes each door's initial state from DoorState.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class Door
    {
        [JsonProperty("id")]
        public string Id { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("parentId")]
        public string ParentId { get; }

        [JsonProperty("supportedCommands")]
        public List<string> SupportedCommands { get; }

        [JsonProperty("doorSides")]
        public List<DoorSide> DoorSides { get; }

        /// <summary>
        /// Bound to the JSON key doorStates, which holds a single state object rather than a list.
        /// </summary>
        [JsonProperty("doorStates")]
        public DoorState DoorState { get; }

        [JsonConstructor]
        public Door(string id, string name, string parentId, List<string> supportedCommands,
            List<DoorSide> doorSides, DoorState doorState)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            SupportedCommands = supportedCommands;
            DoorSides = doorSides;
            DoorState = doorState;
        }
    }
}
