// Stand-in for the VMS SDK (VideoOS.*): the type of an access-control unit (controller, door, access point): its categories and the state, command and event types it has. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Elements
{
    public class ACUnitType : ACElement
    {
        public ACUnitType(string id, string name, string iconKey = null, string description = null, IEnumerable<string> types = null,
            IEnumerable<string> stateTypes = null, IEnumerable<string> commandTypes = null, IEnumerable<string> eventTypes = null)
            : base(id, name, iconKey, description)
        {
            Types = (types ?? Enumerable.Empty<string>()).ToList();
            StateTypes = (stateTypes ?? Enumerable.Empty<string>()).ToList();
            CommandTypes = (commandTypes ?? Enumerable.Empty<string>()).ToList();
            EventTypes = (eventTypes ?? Enumerable.Empty<string>()).ToList();
        }

        /// <summary>The categories of the type.</summary>
        public List<string> Types { get; }
        public List<string> StateTypes { get; }
        public List<string> CommandTypes { get; }
        public List<string> EventTypes { get; }
    }
}
