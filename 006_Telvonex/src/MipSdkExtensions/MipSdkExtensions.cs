/*
 * Implements the extension service that Program hands to the IPC server. Connect creates or
 * refreshes a single VmsSession and then answers a security challenge. The audit methods first
 * register a message dictionary and then write entries through the SDK log client. Exit tears down
 * the session and the SDK environment and ends the message loop. The audit methods share two
 * pieces of state: isAuditInitialized, which is set only after a successful
 * AuditRegisterDictionary, and the session's user SID, which AuditEntry checks against. Each
 * public method passes failures through HandleNonSerializableExceptions before rethrowing.
 */
extern alias SdkLog;
using System;
using System.Windows.Forms;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.MipSdkExtensions.Definitions.Security;
using SdkLog::VideoOS.Platform.Log;
using VideoOS.Platform;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform.SDK;
using System.Linq;
using StringEncryptor = Telvonex.MipSdkExtensions.Definitions.StringEncryptor;
using System.ComponentModel;
using VideoOS.Platform.SDK.OAuth;

namespace Telvonex.MipSdkExtensions
{
    internal class MipSdkExtensions : IMipSdkExtensions, IDisposable
    {
        private readonly IChallengeResponseService challengeResponseService;
        private IVmsSession vmsSession;
        private bool isAuditInitialized;
        private bool disposedValue;

        /// <summary>
        /// The SDK environment is initialized here, before any session can call Login or Logout on
        /// it; Exit uninitializes it.
        /// </summary>
        public MipSdkExtensions()
        {
            VideoOS.Platform.SDK.Environment.Initialize();
            challengeResponseService = new ChallengeResponseService();
        }

        [Localizable(false)]
        public string Status
        {
            get
            {
                // Reflects only whether a session object exists, not whether its token is still
                // valid.
                if (vmsSession == null)
                {
                    return "Disconnected";
                }

                return "Connected";
            }
        }

        public SecurityResponse Connect(LoginInfo loginInfo, SecurityChallenge challenge)
        {
            try
            {
                // A second Connect reuses the session without logging in again. Assigning
                // LoginInfo reruns VmsSession's checks (same user, same security mode, not yet
                // expired) and swaps in the new token.
                if (vmsSession != null)
                {
                    vmsSession.LoginInfo = loginInfo;
                }
                else
                {
                    vmsSession = new VmsSession(loginInfo);
                    Log.Debug($"MIP SDK Extensions: New VMS session created for {loginInfo.UserName} ({loginInfo.UserSid}). " +
                              $"Expires: {loginInfo.ExpireTimeUtc.ToLocalTime()} (local)");
                }

                // Reached only after the session step succeeded, so a rejected login info produces
                // no challenge response.
                return challengeResponseService.CreateResponse(challenge);
            }
            catch (Exception ex)
            {
                // Either throws a serializable replacement or returns, in which case the original
                // exception is rethrown unchanged.
                HandleNonSerializableExceptions(ex);
                throw;
            }
        }

        public void Exit()
        {
            try
            {
                Log.Debug("Exit MIP SDK Extensions");
                // The session is disposed, which logs out of the SDK, before the environment is
                // uninitialized. Application.Exit then ends the Application.Run loop in
                // Program.Main.
                vmsSession?.Dispose();
                vmsSession = null;

                VideoOS.Platform.SDK.Environment.UnInitialize();
                Application.Exit();
            }
            catch (Exception ex)
            {
                HandleNonSerializableExceptions(ex);
                throw;
            }
        }

        public void AuditRegisterDictionary(string culture, string version, string application, string component, SerializableDictionary<string, SerializableLogMessage> logMessages, string resourceType)
        {
            try
            {
                // Uses the SDK log assembly reached through the SdkLog alias; its environment is
                // initialized before LogClient is used.
                SdkLog::VideoOS.Platform.SDK.Log.Environment.Initialize();
                LogClient.Instance.RegisterDictionary(new LogMessageDictionary(
                    culture: culture,
                    version: version,
                    application: application,
                    component: component,
                    messages: logMessages.KeyValuePairs.ToDictionary(
                        kvp => kvp.Key,
                        kvp => new LogMessage()
                        {
                            Id = kvp.Value.Id,
                            Category = kvp.Value.Category,
                            Message = kvp.Value.Message,
                            Group = kvp.Value.Group,
                            Severity = kvp.Value.Severity,
                            Status = kvp.Value.Status,
                            RelatedObjectKind = kvp.Value.RelatedObjectKind
                        }),
                    resourceType: resourceType));

                // Set last, so a failed registration leaves AuditEntry refusing to run.
                isAuditInitialized = true;
            }
            catch (Exception ex)
            {
                HandleNonSerializableExceptions(ex);
                throw;
            }
        }

        public void AuditEntry(string userSid, string application, string component, string messageId, Item relatedItem, SerializableDictionary<string, string> parameters, string permissionState)
        {
            try
            {
                if (!isAuditInitialized)
                {
                    throw new InvalidOperationException($"{nameof(AuditRegisterDictionary)} has not been called");
                }

                // Only the SID of the session's current LoginInfo is accepted; any other SID
                // throws before the log client is called.
                if (userSid != vmsSession.LoginInfo.UserSid)
                {
                    throw new NotImplementedException("Can't handle parallel audits from different users");
                }

                LogClient.Instance.AuditEntry(
                    applicationName: application,
                    componentName: component,
                    messageId: messageId,
                    relatedObject: relatedItem,
                    parameters: parameters.ToDictionary(),
                    permissionState: permissionState);
            }
            catch (Exception ex)
            {
                HandleNonSerializableExceptions(ex);
                throw;
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes all resources
        /// </summary>
        /// <param name="disposing">If <c>true</c>, disposed through <see cref="IDisposable.Dispose"/></param>
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes every Dispose call after the first do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    vmsSession?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private void HandleNonSerializableExceptions(Exception ex)
        {
            // Exception is itself serializable, so the replacement carries the original type name,
            // message and stack trace as text in a form that can be serialized for callers on the
            // other side of the IPC channel.
            if (!ex.GetType().IsSerializable)
            {
                throw new Exception($"A non-serializable exception '{ex.GetType().FullName}' occurred: {ex.Message}.\r\n{ex.StackTrace}");
            }
        }
    }
}
