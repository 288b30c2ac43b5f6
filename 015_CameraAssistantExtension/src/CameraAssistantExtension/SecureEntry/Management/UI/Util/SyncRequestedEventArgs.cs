/*
 * Event data for a sync request, optionally listing added device identifiers; null when none are
 * passed.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry.Management.UI.Util
{
    internal class SyncRequestedEventArgs : EventArgs
    {
        public SyncRequestedEventArgs(IEnumerable<string> addedDevices = null)
        {
            AddedDevices = addedDevices;
        }

        public IEnumerable<string> AddedDevices { get; }
    }
}
