/*
 * Three-state notification choice, where NotSet means neither Enable nor Disable has been chosen.
 */
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon
{
    internal enum NotificationSetting
    {
        NotSet,
        Enable,
        Disable
    }
}
