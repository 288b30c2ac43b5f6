/*
 * Runs a preset's child actions at the same time and reports success only when every child
 * succeeds. Subclasses fill Actions, and the preset supplies the name used in logs and error
 * tracking.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.OptimizerCommon.Actions;

    using Log = Telvonex.LoggerRegistryConfig.Log;

    internal abstract class MultiDeviceAction : BaseAction
    {
        /// <summary>
        /// A null preset throws here, so no action without a preset can be built.
        /// </summary>
        public MultiDeviceAction(ActionPreset actionPreset)
        {
            this.ActionPreset = actionPreset;
            if (this.ActionPreset == null)
            {
                throw new Exception("Custom action not found");
            }
        }

        protected ActionPreset ActionPreset { get; set; }

        protected List<BaseAction> Actions { get; set; } = new List<BaseAction>();

        public override async Task<bool> ExecuteAsync()
        {
            try
            {
                List<Task<bool>> actionTaskList = this.Actions.Select(a => a.ExecuteAsync()).ToList();
                // All children run at once, and completion is awaited for all of them.
                bool[] results = await Task.WhenAll(actionTaskList);
                // An empty Actions list gives an empty result, so All returns true and success is
                // logged for 0 devices.
                if (results.All(r => r))
                {
                    Log.Info("Successfully executed action preset: " + string.Format("{0} on {1} devices", this.ActionPreset.Name, actionTaskList.Count()));
                }
                else
                {
                    // The arguments are swapped in the format: 3 devices with 1 failure logs
                    // "failed on 1 of 3 devices".
                    Log.Warn("Execution of action preset: " + this.ActionPreset.Name + " failed on " + string.Format("{1} of {0} devices", actionTaskList.Count(), actionTaskList.Count(a => !a.Result)));
                }

                return results.All(r => r);
            }
            catch (Exception e)
            {
                // An AggregateException is flattened so the first inner exception is tracked
                // instead of the wrapper; any exception yields false.
                var aggregateException = e as AggregateException;
                if (aggregateException != null)
                {
                    aggregateException = aggregateException.Flatten();
                    e = aggregateException.InnerException;
                }

                this.TrackerInstance.TrackError("Multi Device Action Error: " + this.ActionPreset.Name, e);
                return false;
            }
        }
    }
}
