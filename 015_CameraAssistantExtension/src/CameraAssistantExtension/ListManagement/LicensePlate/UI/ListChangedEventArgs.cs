/*
 * Event data for a list change that records only whether the change needs synchronization.
 */
using System;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    internal class ListChangedEventArgs : EventArgs {
        public ListChangedEventArgs(bool requiresSynchronization) {
            RequiresSynchronization = requiresSynchronization;
        }

        public bool RequiresSynchronization { get; }
    }
}
