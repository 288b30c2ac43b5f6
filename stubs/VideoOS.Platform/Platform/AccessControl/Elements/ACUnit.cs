// Stand-in for the VMS SDK (VideoOS.*): a unit of an access-control configuration (system, controller, door, access point) under its parent. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Elements
{
    public class ACUnit : ACElement
    {
        public ACUnit(string id, string name, string iconKey, string description, string typeId, string parentId, IEnumerable<string> disabledCommands = null)
            : base(id, name, iconKey, description)
        {
            TypeId = typeId;
            ParentId = parentId;
            DisabledCommands = (disabledCommands ?? Enumerable.Empty<string>()).ToList();
        }

        public string TypeId { get; }
        public string ParentId { get; }
        /// <summary>Command types of the unit's type that this unit does not offer.</summary>
        public List<string> DisabledCommands { get; }
    }
}
