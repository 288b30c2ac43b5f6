/*
 * Sender-plus-args event signature, used by the OnSendDriverCommand event.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    public delegate void SendCommandEventHandler(object sender, SendCommandEventArgs e);
}
