/*
 * Contract for listing the rule action definitions and for running one definition against the
 * selected items, returning tasks whose results report success.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.RuleAction;

namespace Telvonex.EventServer.Actions
{
    internal interface IActionService
    {
        Collection<ActionDefinition> GetActionDefinitions();
        List<Task<bool>> ExecuteActionOnAllItems(ActionDefinition actionDefinition, Collection<FQID> actionItems, Collection<FQID> actionItems2);
    }
}
