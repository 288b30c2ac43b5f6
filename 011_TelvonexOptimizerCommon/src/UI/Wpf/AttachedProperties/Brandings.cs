/*
 * Brand color choices; Blue is zero, so it is the default.
 */
namespace Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties
{
    public enum Brandings
    {
        Blue,
        Yellow
    }
}
