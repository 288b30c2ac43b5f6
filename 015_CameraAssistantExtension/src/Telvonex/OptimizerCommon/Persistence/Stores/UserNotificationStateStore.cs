/*
 * Stores per-user notification state, currently the time of the next update notification, in the
 * user-private options configuration with debug logging off.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    [Localizable(false)]
    internal class UserNotificationStateStore : MilestoneObjectStoreService<UserNotificationState>
    {
        public UserNotificationStateStore()
            : base(
                new Guid("CF5F29C6-F757-4B08-8C65-FF0A158994F6"),
                userPrivate: true,
                name: nameof(UserNotificationState))
        {
            DebugLogging = false;
        }
    }

    [Serializable]
    internal class UserNotificationState
    {
        /// <summary>
        /// Null means no next notification time has been stored.
        /// </summary>
        public DateTime? NextUpdateNotification { get; set; }
    }
}
