/*
 * Turns each entry of the action type repository into a rule action definition, and runs a chosen
 * definition against the selected items. Execution looks up the type by Id and builds one
 * BaseAction per item, or per item pair when the type has a second element. Each action's tracker
 * is tagged, then every action is started, and the running tasks go back to the caller unawaited.
 * Every action is built before any is started. A constructor or type failure therefore throws out
 * of ExecuteActionOnAllItems before anything executes.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.OptimizerCommon.Actions;
    using Telvonex.OptimizerCommon.Actions.Library;
    using VideoOS.Platform;
    using VideoOS.Platform.RuleAction;

    internal class ActionService : IActionService
    {
        /// <summary>
        /// Source of the stored presets, which GetCustomizableActions reads again on each
        /// execution.
        /// </summary>
        private readonly IActionPresetLibraryService libraryService = new ActionPresetLibraryService(true);

        public Collection<ActionDefinition> GetActionDefinitions()
        {
            Collection<ActionDefinition> actionDefinitions = new Collection<ActionDefinition>();
            // One definition per repository entry, in repository order.
            foreach (ActionTypeDefinition definition in ActionTypeDefinitionRepository.List)
            {
                actionDefinitions.Add(this.GetActionDefinition(definition));
            }

            return actionDefinitions;
        }

        public List<Task<bool>> ExecuteActionOnAllItems(ActionDefinition actionDefinition, Collection<FQID> actionItems, Collection<FQID> actionItems2)
        {
            // Matched by Id, not by Type; an unknown Id throws before any action is built.
            ActionTypeDefinition typeDefinition = ActionTypeDefinitionRepository.List.FirstOrDefault((ActionTypeDefinition def) => def.Id == actionDefinition.Id);
            if (typeDefinition == null)
            {
                throw new Exception("Action type definition not found");
            }

            var actions = new List<BaseAction>();
            // Preset types take only the first item list; otherwise the presence of a second
            // element picks between the one-list and the paired builder.
            if (typeDefinition.RequiresPreset)
            {
                actions = this.GetCustomizableActions(typeDefinition, actionItems);
            }
            else
            {
                actions = typeDefinition.ActionElement2 == null
                    ? this.GetSimpleActions(typeDefinition, actionItems)
                    : this.GetSimpleActions(typeDefinition, actionItems, actionItems2);
            }

            // Tags each action's own tracker copy before execution starts, so the ActionType
            // property is set when the event is tracked.
            actions.ForEach(a =>
            {
                a.TrackerInstance.SetProperty("ActionType", typeDefinition.Type.ToString());
                a.TrackerInstance.TrackEvent("Execute Event Server Action");
            });

            // Calling ExecuteAsync starts each action here, and ToList forces all of them to start
            // now rather than when the caller enumerates.
            return actions.Select(a => a.ExecuteAsync()).ToList();
        }

        private List<BaseAction> GetCustomizableActions(ActionTypeDefinition typeDefinition, Collection<FQID> actionItems)
        {
            // Presets are loaded once per call and shared by every item in the loop.
            List<ActionPreset> presets = this.libraryService.GetActionPresets().ToList();
            List<BaseAction> actions = new List<BaseAction>();
            foreach (FQID actionItem in actionItems)
            {
                // The item's ObjectId selects the preset by Id; when the first element is not a
                // CustomActionElement, or no Id matches, the preset passed on is null.
                ActionPreset preset = typeDefinition.ActionElement is CustomActionElement element ? presets.FirstOrDefault(a => a.Id == actionItem.ObjectId) : null;
                BaseAction action = this.GetAction(typeDefinition.Type, actionItem, null, preset);
                actions.Add(action);
            }

            return actions;
        }

        private List<BaseAction> GetSimpleActions(ActionTypeDefinition typeDefinition, Collection<FQID> actionItems, Collection<FQID> actionItems2)
        {
            List<BaseAction> actions = new List<BaseAction>();
            foreach (FQID actionItem in actionItems)
            {
                // Builds the cross product of both lists: 2 first items and 3 second items give 6
                // actions, and an empty second list gives none.
                if (actionItems2.Any())
                {
                    foreach (FQID actionItem2 in actionItems2)
                    {
                        actions.Add(this.GetAction(typeDefinition.Type, actionItem, actionItem2, null));
                    }
                }
            }

            return actions;
        }

        private List<BaseAction> GetSimpleActions(ActionTypeDefinition typeDefinition, Collection<FQID> actionItems)
        {
            List<BaseAction> actions = new List<BaseAction>();
            foreach (FQID actionItem in actionItems)
            {
                actions.Add(this.GetAction(typeDefinition.Type, actionItem, null, null));
            }

            return actions;
        }

        private BaseAction GetAction(ActionType actionType, FQID actionItem, FQID actionItem2, ActionPreset actionPreset)
        {
            // Worked out for every type, though only the Radar case below uses it.
            bool? toggleState = this.GetToggleState(actionType, actionItem, actionItem2);

            switch (actionType)
            {
                case ActionType.OnScreenControl:
                    return new OscMultiDeviceAction(actionPreset);
                case ActionType.PlayAudioClip:
                    return new PlayClipMultiDeviceAction(actionPreset);
                case ActionType.Radar:
                    return new ToggleRadarAction(toggleState, actionItem);
                case ActionType.NdsCall:
                    return new NdsCallAction(actionItem);
                case ActionType.CamDry:
                    return new CamDryAction(actionItem);
                case ActionType.AutoFocus:
                    return new AutoFocusAction(actionItem);
                case ActionType.StrobeSiren:
                    return new SirenMultiDeviceAction(actionPreset);
                default:
                    throw new NotSupportedException(string.Format("Action type ({0}) is not supported", actionType));
            }
        }

        private bool? GetToggleState(ActionType actionType, FQID actionItem, FQID actionItem2)
        {
            bool? toggleState = null;
            // Finds the definition by Type, taking the first match in the repository.
            ActionTypeDefinition definition = ActionTypeDefinitionRepository.List.FirstOrDefault((ActionTypeDefinition a) => a.Type == actionType);
            // The state comes from the item whose element is the toggle, and the first element is
            // checked before the second.
            if (definition.ActionElement is ToggleActionElement)
            {
                toggleState = ToggleActionItemManager.GetToggleState(actionItem.ObjectId);
            }
            else if (definition.ActionElement2 is ToggleActionElement)
            {
                toggleState = ToggleActionItemManager.GetToggleState(actionItem2.ObjectId);
            }

            return toggleState;
        }

        private ActionDefinition GetActionDefinition(ActionTypeDefinition definition)
        {
            // With a template "Turn {0} {1}" and default texts "radar" and "on", the selection
            // text is "Telvonex: Turn <radar> <on>"; a missing second element gives "<>".
            string name = $"Telvonex: {definition.Name}";
            string selectionText = "Telvonex: " + string.Format(
                definition.ActionTemplate,
                $"<{definition.ActionElement?.DefaultText}>",
                $"<{definition.ActionElement2?.DefaultText}>");

            // The description keeps the {0} and {1} placeholders, so the template is left open for
            // a later format call.
            string descriptionText = "Telvonex: " + string.Format(definition.ActionTemplate, "{0}", "{1}");
            return new ActionDefinition()
            {
                Id = definition.Id,
                Name = name,
                SelectionText = selectionText,
                DescriptionText = descriptionText,
                ActionItemKind = definition.ActionElement,
                ActionItemKind2 = definition.ActionElement2,
            };
        }
    }
}
