/*
 * Answers authorization requests that arrive through a SecureConnectionServer bound to the
 * SecureEntryAuth message, with this object registered as its authorizer. For each request it
 * turns the user's granted permission items into permission strings and asks the Secure Entry web
 * service for an API auth token. It then opens an audit session for the user and returns
 * connection info built from the token response and the host of the registered MAP service. Users
 * with no permissions get a denied response, while an unavailable service or failed service
 * authentication becomes a SecureConnectionException. Disposing stops the connection server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using Telvonex.EventServer.SecureEntry.Services.Audit;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.OptimizerCommon.RoleSettings.SecureEntry;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using VideoOS.Platform;
using LoggerRegistryConfig = Telvonex.LoggerRegistryConfig;

namespace Telvonex.EventServer.SecureEntry.Security
{
    [System.ComponentModel.Localizable(false)]
    internal class AuthorizationService : IAuthorizer, IDisposable
    {
        /// <summary>
        /// These permission strings are sent to the web service inside the token request and are
        /// written to the access log.
        /// </summary>
        private const string PermissionEditConfiguration = "config_rw";
        private const string PermissionEditCardholders = "cardholders_rw";

        private readonly Guid roleSettingsKind = new Guid("6AD068B4-E959-4412-BF27-DCE6B3F7A670");

        private readonly ISecureConnectionServer secureConnectionServer;
        private readonly IAuditLogService auditLogService;
        private readonly SecureEntryPermissionItemManager secureEntryPermissionItemManager;

        /// <summary>
        /// Creating the SecureConnectionServer here is what starts accepting requests, so it lives
        /// exactly as long as this instance until Dispose.
        /// </summary>
        public AuthorizationService(IAuditLogService auditLogService)
        {
            LoggerRegistryConfig.Log.Info("Secure Entry authorization service is starting...");
            this.auditLogService = auditLogService;
            secureConnectionServer =
                new SecureConnectionServer(
                    OptimizerMessages.SecureEntryAuth, this);
            secureEntryPermissionItemManager = new SecureEntryPermissionItemManager();
        }

        public async Task<AuthorizationResponse> RequestAsync(AuthorizationRequest request,
            CancellationToken ct = new CancellationToken())
        {
            try
            {
                // An empty permission list is thrown as NotAuthorizedMIPException inside the try,
                // so the catch below turns it into a denied response rather than an error for the
                // caller.
                var permissions = GetPermissions(request.UserSid);
                if (permissions.Any() == false)
                {
                    throw new NotAuthorizedMIPException("No permissions found for user");
                }
                // The token is requested before the audit session is opened, so a failing web
                // service never leaves a session behind.
                var connectionInfo = await RequestConnectionFromSecureEntryAsync(request, permissions);
                await auditLogService.InitUserSessionAsync(request.UserSid, request.UserName, request.AuthenticatedToken,
                    request.ExpireTimeUtc, request.SecureOnly);
                // The logged expiry is the ValidUntil returned by the web service, not the expiry
                // the request asked for.
                LogAccessRequest(request, true, connectionInfo.ExpireTimeUtc, permissions);
                return new AuthorizationResponse(true, connectionInfo);
            }
            catch (NotAuthorizedMIPException)
            {
                LogAccessRequest(request, false);
                return new AuthorizationResponse(false, null);
            }
            catch (SecureEntryWsNotAvailableException e)
            {
                throw new SecureConnectionException(SecureConnectionError.ServerNotAvailable, e);
            }
            catch (SecureEntryWsAuthenticationException e)
            {
                throw new SecureConnectionException(SecureConnectionError.AuthenticationFailure, e);
            }
        }

        /// <summary>
        /// Each permission item is checked separately. A user granted both gets ["config_rw",
        /// "cardholders_rw"] in that order, and a user granted neither gets an empty list.
        /// </summary>
        private List<string> GetPermissions(string userSid)
        {
            var permissions = new List<String>();
            if (secureEntryPermissionItemManager.IsGranted(SecureEntryPermissionItemManager.ConfigRWPermissionItemId, userSid))
            {
                permissions.Add(PermissionEditConfiguration);
            }

            if (secureEntryPermissionItemManager.IsGranted(SecureEntryPermissionItemManager.CardholdersRWPermissionItemId, userSid))
            {
                permissions.Add(PermissionEditCardholders);
            }

            return permissions;
        }

        private async Task<ConnectionInfo> RequestConnectionFromSecureEntryAsync(AuthorizationRequest authorizationRequest, List<string> permissions)
        {
            // The SecureConnectionException thrown here is not one of the types caught in
            // RequestAsync, so it reaches the caller unchanged.
            if (!SecureEntryWsClient.IsConfigured)
            {
                throw new SecureConnectionException(SecureConnectionError.ServerNotInstalled);
            }

            var request = new CreateAcApiAuthTokenRequestData(
                permissions,
                authorizationRequest.UserSid,
                authorizationRequest.ExpireTimeUtc
            );

            // The command name "createAcApiAuthTokenRequest" selects the operation on the web
            // service, and the reply is read as CreateAcApiAuthTokenResponseData.
            var response = await SecureEntryWsClient.Instance.RequestAsync<CreateAcApiAuthTokenRequestData>(
                "createAcApiAuthTokenRequest", request);
            var responseData = response.GetData<CreateAcApiAuthTokenResponseData>();

            // The PEM certificate is parsed only so that its public key string, not the whole
            // certificate, can be passed on for the client to check the server.
            var serverCert = CertificateHelper.CreateFromPem(responseData.ServerCertificate);
            return new ConnectionInfo(
                $"https://{GetHost()}:{responseData.ServerPort}",
                responseData.AuthTokenPassword,
                serverCert.GetPublicKeyString(), 
                responseData.ValidUntil
            );
        }

        /// <summary>
        /// Takes the host from the first URI of the first MAP service entry registered for the
        /// master site. It needs at least one entry with at least one URI.
        /// </summary>
        private string GetHost()
        {
            var serviceUriInfos = Configuration.Instance.GetRegisteredServiceUriInfo(Configuration.MAPServiceId,
                EnvironmentManager.Instance.MasterSite.ServerId);
            return new Uri(serviceUriInfos[0].UriArray[0]).Host;
        }

        /// <summary>
        /// Denied requests pass neither expiry nor permissions, so both suffixes are left out. A
        /// granted request with both permissions logs " with permissions
        /// [config_rw|cardholders_rw]" followed by the local-time expiry.
        /// </summary>
        private void LogAccessRequest(AuthorizationRequest request, bool isGranted,
            DateTime expireTime = default(DateTime), List<string> permissions = null)
        {
            var accessResult = isGranted ? "GRANTED" : "DENIED";
            var permissionsMessage = permissions != null ? $" with permissions [{string.Join("|", permissions)}]" : string.Empty;
            // default here is DateTime.MinValue, which is how an omitted expiry is recognised.
            var validMessage = expireTime != default
                ? $" (valid until {expireTime.ToLocalTime()})"
                : string.Empty;
            LoggerRegistryConfig.Log.Debug($"Authorization request from " +
                                    $"{request.UserName} ({request.UserSid}) at {request.Source.ObjectId} " +
                                    $"was {accessResult}" + permissionsMessage + validMessage);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// disposedValue turns repeated calls into no-ops. The connection server is the only object
        /// released, and only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    secureConnectionServer.Dispose();
                }

                disposedValue = true;
            }
        }
        #endregion
    }
}
