/*
 * Holds the list of commands read from the JSON key "commands", set once through the constructor
 * Json.NET calls.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class CommandsContainer
    {
        [JsonConstructor]
        public CommandsContainer(List<Command> commands)
        {
            Commands = commands;
        }

        [JsonProperty("commands")]
        public List<Command> Commands { get; }
    }
}
