/*
 * Serves the rule actions that the event server can run. GetActionDefinitions fetches the
 * definitions from an action service and caches the latest list. Both public execute overloads
 * funnel into one private method, passing null as the second item collection for the
 * single-collection form. That method looks the requested id up in the cached list, runs the
 * action on all target items through the service, and blocks until every per-item task ends before
 * logging how many succeeded. An id is only runnable after a fetched list has contained it.
 */
using Telvonex.EventServer.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using LogLog = Telvonex.LoggerRegistryConfig.Log;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.RuleAction;

namespace Telvonex.EventServer
{
    public class EventServerActionManager : ActionManager
    {
        /// <summary>
        /// Replaced on each successful fetch and read by ExecuteAction; it starts empty, so every
        /// execution fails the lookup until definitions have been fetched.
        /// </summary>
        private Collection<ActionDefinition> actionDefinitions = new Collection<ActionDefinition>();
        private IActionService actionService = new ActionService();

        public override Collection<ActionDefinition> GetActionDefinitions()
        {
            try
            {
                actionDefinitions = actionService.GetActionDefinitions();
            }
            catch (MissingMethodException ex)
            {
                LogLog.Error("Could not load action definitions", ex);

                // A MissingMethodException is logged and rethrown to the platform, unlike other
                // failures.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is only tracked, and the previously cached list is returned
                // instead (empty if no fetch has ever succeeded).
                Tracker.Instance.TrackException(ex, "Retrieve Action Definitions Error");
            }

            return actionDefinitions;
        }

        public override void ExecuteAction(Guid actionId, Collection<FQID> actionItems, BaseEvent sourceEvent)
        {
            ExecuteAction(actionId, actionItems);
        }

        public override void ExecuteAction2(Guid actionId, Collection<FQID> actionItems, Collection<FQID> actionItems2, BaseEvent sourceEvent)
        {
            ExecuteAction(actionId, actionItems, actionItems2);
        }

        private void ExecuteAction(Guid actionId, Collection<FQID> actionItems, Collection<FQID> actionItems2 = null)
        {
            // If two definitions share an id, the first one in the cached list wins.
            var actionDefinition = actionDefinitions.FirstOrDefault(a => a.Id == actionId);

            if (actionDefinition == null)
            {
                LogLog.Error($"Unknown action definition: {actionId}");
                return;
            }

            LogLog.Info("Executing action: " + actionDefinition.Name);

            try
            {
                var taskList = actionService.ExecuteActionOnAllItems(actionDefinition, actionItems, actionItems2);
                var tasks = taskList.ToArray();

                // If any task faults, WaitAll throws an AggregateException, which reaches the last
                // catch below.
                Task.WaitAll(tasks);

                // Each task's bool result is one item's outcome; for example, 2 false out of 5
                // logs "failed on 2 of 5 devices".
                if(taskList.All(a => a.Result))
                {
                    LogLog.Info("Successfully executed action: " + $"{actionDefinition.Name} on {taskList.Count} devices");
                }
                else
                {
                    LogLog.Warn("Execution of action: " + actionDefinition.Name + " failed on " + $"{taskList.Count(a => !a.Result)} of {taskList.Count} devices");
                }
                
            }
            catch (MIPException ex)
            {
                LogLog.Error("Execution of action: " + actionDefinition.Name + " failed: MIPException", ex);
            }
            catch (IncompatibleLibraryVersionException ex)
            {
                LogLog.Error("Incompatible action preset library", ex);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                LogLog.Error("Action preset library could not be loaded", ex);
                // Library-load failures are rethrown after logging, while the MIP and version
                // errors above are swallowed.
                throw;
            }
            catch (Exception ex)
            {
                Exception exToTrack = ex;

                // Flatten merges nested aggregates, and InnerException then yields only the first
                // inner exception, so only that one is tracked.
                if (ex is AggregateException aggregate)
                    exToTrack = aggregate.Flatten().InnerException;

                Tracker.Instance.TrackError("Execution of Action: " + actionDefinition.Name + " Failed", exToTrack);
            }
        }
    }
}
