/*
 * Reads, edits, adds and removes rules on a site through the Configuration API. A rule is added
 * step by step. The code invokes the AddRule method on the rule folder, sets parameters on the
 * returned method item, and invokes again with true. Each result replaces the item used for the
 * next step. Before setting several keys, the code checks that they exist on the current item, so
 * the order of set-then-invoke pairs matters. Only the closing call passes false, and its State
 * property must equal "Success" or an exception is thrown. Existing rules are read and changed
 * directly through flat properties such as Start.<action>.<param>.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.Properties;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class RulesConfigurationService : BaseConfigurationService, IRulesConfigurationService
    {
        /// <summary>
        /// Writes directly to existing rule items in SetEventSources and SetRuleAction; the add
        /// flows use the base class SetParameter instead.
        /// </summary>
        private readonly IConfigApiUtilityService configApiUtilityService;
        /// <summary>
        /// Method name passed to every InvokeMethod call in the add flows; RemoveRule uses its own
        /// literal.
        /// </summary>
        private static readonly string AddRuleMethod = "AddRule";

        public RulesConfigurationService(ServerId siteId) : base(siteId)
        {
            configApiUtilityService = new ConfigApiUtilityService();
        }

        /// <summary>
        /// Splits the stored value on ';', so "A;B" gives [A, B], while an empty value gives a
        /// one-item list holding an empty string.
        /// </summary>
        public List<string> GetEventSources(ConfigurationItem rule, string eventSourceType)
        {
            var eventSources = GetStringValueFromKey(rule, eventSourceType);
            return eventSources.Split(';').ToList();
        }

        public void SetEventSources(ConfigurationItem rule, List<string> paths, string eventSourceType)
        {
            // An empty list writes an empty string, and a null list makes string.Join throw
            // ArgumentNullException.
            var eventSources = string.Join(";", paths) ?? "";
            configApiUtilityService.SetProperty(rule, eventSourceType, eventSources);
        }

        /// <summary>
        /// Rebuilds a RuleAction from a rule's flat properties. It first requires the name to be
        /// listed in StartActions or StopActions, matched exactly after splitting on ','. It then
        /// collects each property whose key starts with "&lt;type&gt;.&lt;name&gt;." and uses its
        /// third segment as the parameter key.
        /// </summary>
        public RuleAction GetActionByName(ConfigurationItem rule, string actionName, RuleActionTypes actionType)
        {
            var actionProperty = actionType == RuleActionTypes.Start ? RuleProperties.StartActions : RuleProperties.StopActions;
            if (!ConfigApiHelper.TryGetProperty(rule, actionProperty, out var actions) ||
                !actions.Value.Split(',').ToList().Contains(actionName))
            {
                throw new ConfigApiClientConfigurationException($"Rule action '{actionType}' could not be found");
            }

            var ruleAction = new RuleAction(actionName, actionType);
            // The prefix includes the trailing dot, so the action "Foo" does not pick up the
            // parameters of "FooBar".
            var parameters = rule.Properties.Where(p =>
                p.Key.StartsWith($"{actionType}.{actionName}."));
            foreach (var parameter in parameters)
            {
                // Index 2 is the third dot-separated segment, so "Start.Alarm.Delay" gives
                // "Delay". Any later segments are dropped, and two keys sharing that segment make
                // Add throw ArgumentException.
                var key = parameter.Key.Split('.')[2];
                ruleAction.Parameters.Add(key, parameter.Value);
            }

            return ruleAction;
        }

        /// <summary>
        /// Opens RemoveRule on the folder, sets the target path as Rule[id], then runs it with
        /// false. Only a State of "Success" counts as success; a missing or other State throws.
        /// </summary>
        public void RemoveRule(ConfigurationItem ruleFolder, string ruleId)
        {
            var methodInfo = InvokeMethod(ServiceSiteId, ruleFolder, "RemoveRule", true, TimeSpan.Zero);
            SetParameter(methodInfo, "RemoveRulePath", $"Rule[{ruleId}]", true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, "RemoveRule", false, TimeSpan.Zero);

            var stateProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == "State");
            if (stateProperty != null && stateProperty.Value == "Success")
            {
                return;
            }

            throw new Exception($"Failed to remove rule: {methodInfo}");
        }

        /// <summary>
        /// Adds an interval rule in fixed steps. The steps are name and description, start type
        /// Interval, schedule limits, start action names and parameters, then an optional stop type
        /// and stop action names and parameters. A closing call with false finishes it. The boolean
        /// options arrive as strings and are parsed in SetRuleIntervals.
        /// </summary>
        public void AddIntervalRule(ConfigurationItem ruleFolder, string name, string description, string always,
            string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath,
            string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList,
            List<RuleAction> startActions, List<RuleAction> stopActions)
        {
            var methodInfo = InvokeMethod(ServiceSiteId, ruleFolder, AddRuleMethod, true, TimeSpan.Zero);
            methodInfo = SetRuleNameAndDescription(methodInfo, name, description);
            SetParameter(methodInfo, RuleProperties.StartRuleType, RuleTypes.Interval, true);
            // The returned item replaces methodInfo, so the property lookups below see what exists
            // after the rule type is chosen.
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            methodInfo = SetRuleIntervals(methodInfo, always, useWithinTimeProfile, withinTimeProfilePath, useOutsideTimeProfile,
                outsideTimeProfilePath, useTimeOfDay, timeOfDayStartTime, timeOfDayEndTime, useDaysOfWeek, daysOfWeekList);

            // The name list is sent only if this step exposes StartActions; the parameter loop
            // below runs either way.
            var startActionsProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StartActions);
            if (startActionsProperty != null)
            {
                // Names are joined with commas, so actions Beep and Log give "Beep,Log", and an
                // empty list gives an empty string.
                var startActionsList = $"{string.Join(",", startActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StartActions, startActionsList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            // Keys take the form Start.<action>.<param>, such as Start.Beep.Duration, which is the
            // same prefix GetActionByName reads back.
            foreach (var startAction in startActions)
            {
                foreach (var parameter in startAction.Parameters)
                {
                    SetParameter(methodInfo, $"Start.{startAction.Name}.{parameter.Key}", parameter.Value, true);
                }
            }

            // One invocation submits all start action parameters, so every one of them must be set
            // before it.
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);

            // The stop type is set only when this step offers StopRuleType; otherwise the flow
            // goes straight to the stop actions.
            var stopRuleTypeProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopRuleType);
            if (stopRuleTypeProperty != null)
            {
                SetParameter(methodInfo, RuleProperties.StopRuleType, RuleTypes.Interval, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            var stopActionsProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopActions);
            if (stopActionsProperty != null)
            {
                var stopActionsList = $"{string.Join(",", stopActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StopActions, stopActionsList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            foreach (var stopAction in stopActions)
            {
                foreach (var parameter in stopAction.Parameters)
                {
                    SetParameter(methodInfo, $"Stop.{stopAction.Name}.{parameter.Key}", parameter.Value, true);
                }
            }

            // This is the only call here that passes false, and its result rather than methodInfo
            // is checked for State.
            var info = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, false, TimeSpan.Zero);
            var stateProperty = info.Properties.FirstOrDefault(p => p.Key == "State");
            if (stateProperty != null && stateProperty.Value == "Success")
            {
                return;
            }

            throw new Exception($"Failed to add rule: {info}");
        }

        /// <summary>
        /// Follows the same stepwise flow as AddIntervalRule, but the triggers are events. The
        /// start type, event group and event type are each set and invoked in their own step, in
        /// that order. Start sources follow, then the schedule limits, then the start actions.
        /// After that, the stop type, group, type and sources are set in the same pattern, followed
        /// by the stop actions and a closing call with false.
        /// </summary>
        public void AddEventRule(ConfigurationItem ruleFolder, string name, string description, string startEventGroup, string startEventType,
            string stopEventGroup, string stopEventType, List<RuleAction> startActions, List<RuleAction> stopActions,
            List<string> startEventSources, List<string> stopEventSources, string always,
            string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath,
            string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList)
        {
            var methodInfo = InvokeMethod(ServiceSiteId, ruleFolder, AddRuleMethod, true, TimeSpan.Zero);
            methodInfo = SetRuleNameAndDescription(methodInfo, name, description);
            SetParameter(methodInfo, RuleProperties.StartRuleType, RuleTypes.Event, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            // The group is sent and invoked before the event type, and each returned item becomes
            // the next methodInfo.
            SetParameter(methodInfo, RuleProperties.StartEventGroup, startEventGroup, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            SetParameter(methodInfo, RuleProperties.StartEventType, startEventType, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);

            var startEventSourcesProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StartEventSources);
            if (startEventSourcesProperty != null)
            {
                // Sources are joined with ';', the format GetEventSources splits; a null list
                // throws in string.Join.
                var startEventSourcesList = string.Join(";", startEventSources) ?? "";
                SetParameter(methodInfo, RuleProperties.StartEventSources, startEventSourcesList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            methodInfo = SetRuleIntervals(methodInfo, always, useWithinTimeProfile, withinTimeProfilePath, useOutsideTimeProfile,
                outsideTimeProfilePath, useTimeOfDay, timeOfDayStartTime, timeOfDayEndTime, useDaysOfWeek, daysOfWeekList);

            var startActionsProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StartActions);
            if (startActionsProperty != null)
            {
                var startActionsList = $"{string.Join(",", startActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StartActions, startActionsList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            foreach (var startAction in startActions)
            {
                foreach (var parameter in startAction.Parameters)
                {
                    SetParameter(methodInfo, $"Start.{startAction.Name}.{parameter.Key}", parameter.Value, true);
                }
            }

            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);

            // Unlike AddIntervalRule, StopRuleType is set here without first checking that the
            // step exposes it.
            SetParameter(methodInfo, RuleProperties.StopRuleType, RuleTypes.Event, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            SetParameter(methodInfo, RuleProperties.StopEventGroup, stopEventGroup, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            SetParameter(methodInfo, RuleProperties.StopEventType, stopEventType, true);
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);

            var stopEventSourcesProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopEventSources);
            if (stopEventSourcesProperty != null)
            {
                var stopEventSourcesList = string.Join(";", stopEventSources) ?? "";
                SetParameter(methodInfo, RuleProperties.StopEventSources, stopEventSourcesList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            var stopActionsProperty = methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopActions);
            if (stopActionsProperty != null)
            {
                var stopActionsList = $"{string.Join(",", stopActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StopActions, stopActionsList, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            foreach (var stopAction in stopActions)
            {
                foreach (var parameter in stopAction.Parameters)
                {
                    SetParameter(methodInfo, $"Stop.{stopAction.Name}.{parameter.Key}", parameter.Value, true);
                }
            }

            var info = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, false, TimeSpan.Zero);
            var stateProperty = info.Properties.FirstOrDefault(p => p.Key == "State");
            if (stateProperty != null && stateProperty.Value == "Success")
            {
                return;
            }

            throw new Exception($"Failed to add rule: {info}");
        }

        /// <summary>
        /// Writes an action's parameters onto an existing rule under
        /// &lt;type&gt;.&lt;name&gt;.&lt;key&gt;. Only keys the rule already has are written, and
        /// equal values are skipped, so a parameter missing from the rule is silently ignored. A
        /// null action does nothing.
        /// </summary>
        public void SetRuleAction(ConfigurationItem rule, RuleAction ruleAction)
        {
            if (ruleAction == null)
            {
                return;
            }

            foreach (var parameter in ruleAction.Parameters)
            {
                var actionKey = $"{ruleAction.RuleActionType}.{ruleAction.Name}.{parameter.Key}";
                // For example, Stop.Alarm.Delay = 10 is written when the rule holds 5, skipped
                // when it holds 10, and ignored when the key is absent.
                if (ConfigApiHelper.TryGetProperty(rule, actionKey, out var existingProperty))
                {
                    if (existingProperty.Value == parameter.Value)
                    {
                        continue;
                    }

                    configApiUtilityService.SetProperty(rule, actionKey, parameter.Value);
                }
            }
        }

        /// <summary>
        /// Sends Name and Description together with one invoke, and returns the next item, which
        /// callers must use from then on.
        /// </summary>
        private ConfigurationItem SetRuleNameAndDescription(ConfigurationItem methodInfo, string name, string description)
        {
            SetParameter(methodInfo, RuleProperties.Name, name, true);
            SetParameter(methodInfo, RuleProperties.Description, description, true);

            return InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
        }

        /// <summary>
        /// Applies the schedule limits. If always parses as true, only Always is sent and invoked.
        /// Otherwise each flag that parses as true is sent and one invoke follows. The matching
        /// profile paths, start and end times and day list are then set, and a second invoke
        /// submits them.
        /// </summary>
        private ConfigurationItem SetRuleIntervals(ConfigurationItem methodInfo, string always, 
            string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath,
            string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList)
        {
            // bool.TryParse ignores case and surrounding whitespace; a null or unparsable string
            // leaves isAlways false.
            if (bool.TryParse(always, out var isAlways) && isAlways)
            {
                SetParameter(methodInfo, RuleProperties.Always, always, true);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
                return methodInfo;
            }

            // This point is reached only with isAlways false, whether always was "false", null or
            // unparsable.
            if (isAlways == false)
            {
                if (bool.TryParse(useWithinTimeProfile, out var withinTimeProfile) && withinTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.WithinTimeProfile, useWithinTimeProfile, true);
                }

                if (bool.TryParse(useOutsideTimeProfile, out var outsideTimeProfile) && outsideTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.OutsideTimeProfile, useOutsideTimeProfile, true);
                }

                if (bool.TryParse(useTimeOfDay, out var timeOfDay) && timeOfDay)
                {
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetween, useTimeOfDay, true);
                }

                if (bool.TryParse(useDaysOfWeek, out var daysOfWeek) && daysOfWeek)
                {
                    SetParameter(methodInfo, RuleProperties.DaysOfWeek, useDaysOfWeek, true);
                }

                // Sends the enabled flags; the related sub-keys are set on the item this returns.
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);

                // Each flag keeps its parsed value, so a flag such as "yes" reads as false and its
                // path is never sent.
                if (withinTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.SelectedWithinTimeProfile, withinTimeProfilePath, true);
                }

                if (outsideTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.SelectedOutsideTimeProfile, outsideTimeProfilePath, true);
                }

                if (timeOfDay)
                {
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetweenStartTime, timeOfDayStartTime, true);
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetweenEndTime, timeOfDayEndTime, true);
                }

                if (daysOfWeek)
                {
                    SetParameter(methodInfo, RuleProperties.DaysOfWeekDays, daysOfWeekList, true);
                }

                // This second invoke runs even when no flag was enabled.
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true, TimeSpan.Zero);
            }

            return methodInfo;
        }
    }
}
