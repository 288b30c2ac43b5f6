/*
 * Describes one action in a rule's start or stop phase: its name, which phase it belongs to, and
 * its parameters. The parameters are keyed by the final segment of the rule property key, such as
 * Delay in Start.Alarm.Delay.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal class RuleAction : IRuleAction
    {
        public RuleAction(string name, RuleActionTypes ruleActionType, Dictionary<string, string> parameters = null)
        {
            Name = name;
            RuleActionType = ruleActionType;
            // A null map becomes an empty one, so callers can add to and iterate Parameters
            // without null checks.
            Parameters = parameters ?? new Dictionary<string, string>();
        }

        public string Name { get; }
        public RuleActionTypes RuleActionType { get; }
        public Dictionary<string, string> Parameters { get; }

        [Localizable(false)]
        public string GetFormattedActionList()
        {
            // Only the keys are joined, so keys Delay and Target give "Delay,Target" and the
            // values are left out.
            return $"{string.Join(",", Parameters.Keys)}";
        }
    }
}
