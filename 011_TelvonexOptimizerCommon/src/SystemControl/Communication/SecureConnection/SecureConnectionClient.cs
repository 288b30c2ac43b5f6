/*
 * Builds an AuthorizationRequest from the master site's cached login settings and sends it over a
 * SimpleMessageClient to the server's end point, returning the granted ConnectionInfo. The
 * KnownEndpoint overload first resolves the end point through KnownEndPointService and then does
 * the same. Each call opens its own SimpleMessageClient on the message id and disposes it once the
 * answer arrives or the call fails.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// Asks a SecureConnectionServer on one message id for a connection on behalf of the user this
    /// program is logged on with. A denial throws SecureConnectionException (AccessDenied); a server
    /// error throws SimpleMessageClientException.
    /// </summary>
    [Localizable(false)]
    public class SecureConnectionClient : ISecureConnectionClient
    {
        /// <summary>
        /// How long a requested connection is wanted.
        /// </summary>
        private static readonly TimeSpan SessionDuration = TimeSpan.FromHours(1);

        private readonly string messageId;

        public SecureConnectionClient(string messageId)
        {
            this.messageId = messageId;
        }

        public Task<ConnectionInfo> AuthorizeAsync(KnownEndpoint knownEndpoint, CancellationToken ct = default)
        {
            return AuthorizeAsync(new KnownEndPointService().FindFqidForKnownEndPoint(knownEndpoint, ct), ct);
        }

        public async Task<ConnectionInfo> AuthorizeAsync(FQID endPoint, CancellationToken ct = default)
        {
            var loginSettings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
            // The user is identified by its SID when user information is present, and otherwise by
            // the UserIdentity string. SecureOnly is true only when the login URI uses https, and
            // the wanted expiry is one hour from now.
            var request = new AuthorizationRequest(
                MessageCommunicationManager.EndPointFQID,
                loginSettings.UserInformation?.Sid ?? loginSettings.UserIdentity,
                loginSettings.UserName,
                loginSettings.Token,
                DateTime.UtcNow + SessionDuration,
                loginSettings.Uri?.Scheme == Uri.UriSchemeHttps);

            using (var client = new SimpleMessageClient<object>(messageId))
            {
                // Without a reply within 30 seconds this throws TimeoutException.
                var response = (AuthorizationResponse)await client.RequestAsync(endPoint, request, ct);
                if (!response.IsAccessGranted)
                {
                    throw new SecureConnectionException(SecureConnectionError.AccessDenied);
                }
                return response.ConnectionInfo;
            }
        }
    }
}
