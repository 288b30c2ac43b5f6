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

        private string CreateUserId(string userId)
        {
            // The salt is appended before hashing, so the same user always maps to the same id.
            string salt = "SALT_PLACEHOLDER";
            return HashUtil.GetHashedId(userId + salt);
        }
    }
}
