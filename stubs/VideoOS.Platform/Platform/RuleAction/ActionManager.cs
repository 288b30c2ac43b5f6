// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in's rule actions in the Event Server. See the README.
using System;
using System.Collections.ObjectModel;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.RuleAction
{
    public abstract class ActionManager
    {
        public abstract Collection<ActionDefinition> GetActionDefinitions();

        public abstract void ExecuteAction(Guid actionId, Collection<FQID> actionItems, BaseEvent sourceEvent);

        /// <summary>An action on two sets of items; by default the first set alone.</summary>
        public virtual void ExecuteAction2(Guid actionId, Collection<FQID> actionItems, Collection<FQID> actionItems2, BaseEvent sourceEvent)
        {
            ExecuteAction(actionId, actionItems, sourceEvent);
        }
    }
}
