using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// Answers the AuthorizationRequests of SecureConnectionClients on one message id. The
    /// authorizer decides first; the AuthorizationRequest handlers may then grant or deny, and the
    /// last decision is sent. An exception goes back as an error whose code is the
    /// SecureConnectionError name when there is one.
    /// </summary>
    [Localizable(false)]
    public class SecureConnectionServer : ISecureConnectionServer
    {
        private readonly SimpleMessageServer<object> simpleMessageServer;
        private readonly IAuthorizer authorizer;
        private bool disposedValue;

        public SecureConnectionServer(string messageId, IAuthorizer authorizer = null)
        {
            this.authorizer = authorizer;
            simpleMessageServer = new SimpleMessageServer<object>(messageId);
            simpleMessageServer.OnMessageReceived += SimpleMessageServer_OnMessageReceived;
        }

        public event EventHandler<AuthorizationRequestEventArgs> AuthorizationRequest;

        public void Dispose()
        {
            if (!disposedValue)
            {
                disposedValue = true;
                simpleMessageServer.OnMessageReceived -= SimpleMessageServer_OnMessageReceived;
                simpleMessageServer.Dispose();
            }
        }

        private void SimpleMessageServer_OnMessageReceived(object sender, DataReceivedEventArgs<object> e)
        {
            if (e.Data is AuthorizationRequest request)
            {
                // The authorizer may take long (it asks other services); the message handler returns at once.
                Task.Run(() => HandleRequestAsync(request, e)).Track(Tracker.Instance, "Handle authorization request");
            }
        }

        private async Task HandleRequestAsync(AuthorizationRequest request, DataReceivedEventArgs<object> e)
        {
            try
            {
                request.Source = e.Source;
                var response = authorizer != null
                    ? await authorizer.RequestAsync(request, e.CancellationToken)
                    : new AuthorizationResponse(false, null);

                var args = new AuthorizationRequestEventArgs(e.Source, request.UserSid, request.UserName);
                if (response.IsAccessGranted)
                {
                    args.GrantAccess(response.ConnectionInfo);
                }
                else
                {
                    args.DenyAccess();
                }
                AuthorizationRequest?.Invoke(this, args);

                simpleMessageServer.SendResponse(new AuthorizationResponse(args.IsAccessGranted, args.ConnectionInfo), e.Cookie);
            }
            catch (Exception ex)
            {
                Log.Error("Authorization request failed. " + ex.Message);
                simpleMessageServer.SendError(ex, e.Cookie, (ex as SecureConnectionException)?.ErrorType.ToString());
            }
        }
    }
}
