/*
 * Event data for a saved list, with two flags: whether the list must be reloaded after
 * synchronization, and whether synchronization must run at once.
 */
using System;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    internal class SavedListEventArgs : EventArgs {
        public SavedListEventArgs(bool requiresListReloadAfterSync, bool requiresInstantSync) {
            RequiresListReloadAfterSync = requiresListReloadAfterSync;
            RequiresInstantSync = requiresInstantSync;
        }

        public bool RequiresListReloadAfterSync { get; }
        public bool RequiresInstantSync { get; }
    }
}
