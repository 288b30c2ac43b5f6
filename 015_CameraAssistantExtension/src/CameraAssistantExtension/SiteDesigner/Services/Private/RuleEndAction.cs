/*
 * Holds a named action with a parameter map, like RuleAction but with no start/stop type; a null
 * map becomes an empty dictionary.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal class RuleEndAction : IRuleAction
    {
        public RuleEndAction(string name, Dictionary<string, string> parameters = null)
        {
            Name = name;
            Parameters = parameters ?? new Dictionary<string, string>();
        }

        public string Name { get; }
        public Dictionary<string, string> Parameters { get; }
    }
}
