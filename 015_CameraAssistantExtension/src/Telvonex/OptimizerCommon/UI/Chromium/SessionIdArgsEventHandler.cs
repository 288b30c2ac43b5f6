/*
 * Delegate type for handlers of events that pass SessionIdArgs.
 */
namespace Telvonex.OptimizerCommon.UI.Chromium
{
   internal delegate void SessionIdArgsEventHandler(object sender, SessionIdArgs e);
}
