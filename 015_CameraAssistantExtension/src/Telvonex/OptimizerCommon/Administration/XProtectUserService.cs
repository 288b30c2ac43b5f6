using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class XProtectUserService
    {
        public string GetUserId()
        {
            try
            {
                // Only the first cached login is used; no login or a null identity gives an empty
                // string.
                var userId = LoginSettingsCache.LoginSettings?.FirstOrDefault()?.UserIdentity;
                if (userId != null)
                {
                    return CreateUserId(userId);
                }
            }
            catch (Exception ex)
            {
                // Failures are tracked and swallowed, so callers always get a string back.
                Telvonex.OptimizerCommon.Tracking.Tracker.Instance.TrackError("Get XProtect User Id Failed", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// The folder of this user in this VMS program (e.g. "ab12…\SmartClient"), so browser caches
        /// of users and programs sharing a machine stay apart. No trailing separator: the path is
        /// passed quoted on a command line, where "…\" would escape the closing quote.
        /// </summary>
        public string GetUserClientPath()
        {
            return $@"{GetUserId()}\{VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType}";
        }

        private string CreateUserId(string userId)
        {
            // The salt is appended before hashing, so the same user always maps to the same id.
            string salt = "SALT_PLACEHOLDER";
            return HashUtil.GetHashedId(userId + salt);
        }
    }
}
