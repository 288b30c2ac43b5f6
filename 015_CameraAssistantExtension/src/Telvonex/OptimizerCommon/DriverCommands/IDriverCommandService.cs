/*
 * Contracts for routing driver commands. Senders are added to or removed from a command service
 * that can be started and stopped. A sender raises OnSendDriverCommand to send a command and gets
 * the outcome through HandleResponse. ResponseStatus lists the possible outcomes, and Verb the two
 * HTTP methods.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    internal interface IDriverCommandService
    {
        void Start();
        void Stop();
        void AddSender(ISendDriverCommands sender);
        void RemoveSender(ISendDriverCommands sender);
    }
    internal interface ISendDriverCommands
    {
        event SendCommandEventHandler OnSendDriverCommand;

        void HandleResponse(Response response);
    }
    public enum ResponseStatus
    {
        Success,
        Empty,
        Error,
        Timeout,
        NotAllowed,
        NotSupportedByDevice,
        NotSupportedByServer,
        RemoteServerUnavailable,
        ConnectionClosed,
        ServiceUnavailable,
        MessageProcessingError,
        HttpsError,
        TokenError,
        HttpErrorCode
    }
    internal delegate void SendCommandEventHandler(object sender, SendCommandEventArgs args);
    internal enum Verb //Http verb
    {
        GET,
        POST
    }
}
