/*
 * Three-state notification choice where NotSet is kept apart from an explicit Enable or Disable.
 */
namespace Telvonex.OptimizerCommon {
    public enum NotificationSetting {
        NotSet,
        Enable,
        Disable
    }
}
