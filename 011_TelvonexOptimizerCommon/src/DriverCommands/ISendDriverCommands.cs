namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    ///     Interface that allows a sender command to be interested in a response
    /// </summary>
    public interface ISendDriverCommands
    {
        /// <summary>
        /// Raised when a sender wants a command sent; the response comes back through
        /// HandleResponse.
        /// </summary>
        event SendCommandEventHandler OnSendDriverCommand;
        void HandleResponse(Response response);
    }
}
