using System;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Services.Audit
{
    /// <summary>
    /// Disposable, so implementations may hold a session or connection that must be released once
    /// auditing stops.
    /// </summary>
    internal interface IAuditLogService : IDisposable
    {
        #region *** Methods ***
        /// <summary>
        /// Initializes a user session for the audit log server
        /// </summary>
        /// <param name="userSid">The SID of the associated user</param>
        /// <param name="userName">The name of the associated user</param>
        /// <param name="token">A token that the SecureEntry server will use to authorize the user</param>
        /// <param name="expireTimeUtc">Specifies the UTC time when the user session expires</param>
        /// <param name="secureOnly">Specifies whether audit logs should be collected for doors that supports SecureEntry.</param>
        Task InitUserSessionAsync(string userSid, string userName, string token, DateTime expireTimeUtc, bool secureOnly);
        #endregion
    }
}
