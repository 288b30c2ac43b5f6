using VideoOS.Platform;

namespace CameraAssistantExtension.ListManagement
{
    /// <summary>
    /// Represents the base result from syncing an item to a device.
    /// </summary>
    internal class SyncResult
    {
        /// <summary>
        /// Details may be null, which callers must allow for, including on failures.
        /// </summary>
        public SyncResult(FQID device, bool success, IResultDetails details = null)
        {
            Device = device;
            Success = success;
            Details = details;
        }

        public FQID Device { get; }

        /// <summary>
        /// Success is stored separately from Details, so the two could disagree if a caller passes
        /// mismatched values.
        /// </summary>
        public bool Success { get; }

        public IResultDetails Details { get; }
    }
}
