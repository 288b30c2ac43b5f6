/*
 * Chooses the item manager for an action type from its custom element.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using Telvonex.OptimizerCommon.Actions;
    using VideoOS.Platform.Admin;

    internal class ItemManagerFactory
    {
        /// <summary>
        /// One shared instance, returned for every toggle element.
        /// </summary>
        private static ToggleActionItemManager toggleActionItemManager = new ToggleActionItemManager();

        public static ItemManager CreateFromActionTypeDefinition(ActionTypeDefinition action)
        {
            // Checked before the general case, so toggle elements never get a preset manager.
            if (action.CustomActionElement is ToggleActionElement)
            {
                return toggleActionItemManager;
            }

            if (action.CustomActionElement != null)
            {
                // Any other element gets a new manager on each call; no element throws below.
                return new ActionPresetItemManager(action.Type, action.CustomActionElement.Kind);
            }

            throw new ArgumentException($"Action type {action.Type} has no custom action element");
        }
    }
}
