/*
 * Declares the callback signature for handlers that receive match notifications carried in
 * MatchEventArgs.
 */
namespace Telvonex.OptimizerCommon.Metadata
{
    internal delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
