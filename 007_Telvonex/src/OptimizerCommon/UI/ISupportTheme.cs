/*
 * Contract for anything that can restyle itself from a given Theme.
 */
namespace Telvonex.OptimizerCommon.UI
{
    interface ISupportTheme
    {
        void ApplyTheme(Theme theme);
    }
}
