// Stand-in for the VMS SDK (VideoOS.*): a state type of an access-control system and its categories. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Elements
{
    public class ACStateType : ACElement
    {
        public ACStateType(string id, string name, string iconKey = null, string description = null, IEnumerable<string> types = null)
            : base(id, name, iconKey, description)
        {
            Types = (types ?? Enumerable.Empty<string>()).ToList();
        }

        /// <summary>The categories (built-in or the plug-in's own) of the type.</summary>
        public List<string> Types { get; }
    }
}
