using System;
using VideoOS.Platform.RuleAction;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// How an action type is offered to the VMS rules: its fixed id, the text of the rule
    /// (ActionTemplate, {0} for the first element and {1} for the second), the elements whose
    /// items the rule picks, and the parameter class of its presets.
    /// </summary>
    public class ActionTypeDefinition
    {
        public ActionTypeDefinition(Guid id, ActionType type, string name, string description, string actionTemplate,
            ActionElement actionElement, ActionElement actionElement2 = null, Type parameterType = null)
        {
            Id = id;
            Type = type;
            Name = name;
            Description = description;
            ActionTemplate = actionTemplate;
            ActionElement = actionElement;
            ActionElement2 = actionElement2;
            ParameterType = parameterType;
        }

        public Guid Id { get; }

        public ActionType Type { get; }

        public string Name { get; }

        public string Description { get; }

        public string ActionTemplate { get; }

        public ActionElement ActionElement { get; }

        public ActionElement ActionElement2 { get; }

        /// <summary>
        /// The first element whose items the plug-in provides, or null when the rule picks only
        /// VMS items.
        /// </summary>
        public CustomActionElement CustomActionElement =>
            ActionElement as CustomActionElement ?? ActionElement2 as CustomActionElement;

        /// <summary>
        /// The parameter class of the type's presets; null for types run without a preset.
        /// </summary>
        public Type ParameterType { get; }

        public bool RequiresPreset => ParameterType != null;
    }
}
