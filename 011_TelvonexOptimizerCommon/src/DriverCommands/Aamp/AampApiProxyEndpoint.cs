/*
 * Selects which of four resource endpoints a proxied request targets.
 */
namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    public enum AampApiProxyEndpoint
    {
        ServerInfo,
        Targets,
        AudioFiles,
        VisualProfiles
    }
}
