/*
 * A named tree of string properties: each node has its own key/value pairs and a list of child
 * collections. A lookup falls back from a node to its children.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    internal class PropertyCollection
    {
        public PropertyCollection(string name)
        {
            Name=name;
            Properties = new Dictionary<string, string>();
            Collections = new List<PropertyCollection>();
        }

        public string Name { get; private set; }

        public Dictionary<string, string> Properties { get; set; }

        public IList<PropertyCollection> Collections { get; set; }

        public void AddProperty(string name, string value)
        {
            // Dictionary.Add throws on a duplicate name, so each key can be added only once per
            // node.
            Properties.Add(name, value);
        }

        /// <summary>
        /// Checks this node first, then each child depth-first in list order, and returns the first
        /// match. On a miss the value is null, left by the last failed dictionary lookup.
        /// </summary>
        public bool TryGetValue(string name, out string value)
        {
            if (Properties.TryGetValue(name, out value))
                return true;
            
            foreach (var p in Collections)
            {
                if (p.TryGetValue(name, out value))
                    return true;
            }

            return false;
        }
    }
}
