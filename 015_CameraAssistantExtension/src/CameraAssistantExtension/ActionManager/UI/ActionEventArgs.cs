using System;
using Telvonex.OptimizerCommon.Actions;

namespace CameraAssistantExtension.ActionManager.UI
{
    /// <summary>
    /// Action event arguments.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an ActionEventArgs object.
        /// </summary>
        /// <param name="actionPreset">An action preset.</param>
        public ActionEventArgs(ActionPreset actionPreset = null)
        {
            // Null is allowed and is the default, so handlers must expect ActionPreset to be null.
            ActionPreset = actionPreset;
        }

        /// <summary>
        /// Action preset that is subject of this argument.
        /// </summary>
        public ActionPreset ActionPreset { get; }
    }
}
