/*
 * HTTP verb choice limited to GET and POST; GET is zero.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    public enum Verb
    {
        GET,
        POST
    }
}
