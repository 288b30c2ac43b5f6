using System.Collections.Generic;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// Answers questions about the current user's permissions. A feature may be enabled by a
    /// permanent action or by a temporary action that this product or another plugin has granted,
    /// so the source of the permission matters when checking access.
    /// </summary>
    public interface IRolePermissionService
    {
        /// <summary>
        /// Get current user's security actions. You can choose to get permanent or temporary
        /// security actions, or both depending on parameter. This is useful for getting the
        /// access to wanted features.
        /// </summary>
        /// <param name="onlyPermanentActions">
        /// Provide <see langword="true"/> to get only permanent (non-temporary) actions that
        /// is not granted or removed by optimizer or other plugins.
        /// <para>
        /// Provide <see langword="false"/> to get both permanent and temporary actions.
        /// </para>
        /// </param>
        /// <returns>List of all actions</returns>
        List<SecurityAction> GetSecurityActions(bool onlyPermanentActions);

        /// <summary>
        /// Check whether the user has access to view the given feature. It depends on either
        /// permanent or temporary access provided by optimizer.
        /// </summary>
        /// <param name="feature">The feature to check access for</param>
        /// <returns><see langword="true"/> if user can view</returns>
        bool IsFeatureEnabled(Feature feature);
    }
}
