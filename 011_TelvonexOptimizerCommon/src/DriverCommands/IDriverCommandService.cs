namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Registers senders of driver commands; Start and Stop bracket the period in which commands
    /// are received.
    /// </summary>
    public interface IDriverCommandService
    {
        /// <summary>
        ///     Start listening for driver commands
        /// </summary>
        void Start();

        /// <summary>
        ///     Unregister this command service
        /// </summary>
        void Stop();

        /// <summary>
        ///     Add a new driver command sender
        /// </summary>
        void AddSender(ISendDriverCommands sender);

        /// <summary>
        ///     Remove driver command sender
        /// </summary>
        void RemoveSender(ISendDriverCommands sender);
    }
}
