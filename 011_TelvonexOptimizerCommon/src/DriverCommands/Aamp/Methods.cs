/*
 * Lowercase method names kept as constants; const values are compiled into the code that calls
 * them.
 */
namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    public static class Methods
    {
        public const string Create = "create";
        public const string Remove = "remove";
        public const string Play = "play";
    }
}
