/*
 * Synchronization states of a license plate list, fatal errors included.
 */
namespace CameraAssistantExtension.ListManagement.LicensePlate.UI
{
    enum SyncStatus
    {
        Synchronizing, Synchronized, Error, FatalError, WaitingForSync
    }
}
