/*
 * Three-state notification choice in which NotSet means neither Enable nor Disable was chosen.
 */
namespace Telvonex.OptimizerCommon
{
    enum NotificationSetting
    {
        NotSet,
        Enable,
        Disable
    }
}
