/*
 * Sender-plus-args event signature that carries MatchEventArgs to subscribers.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    public delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
