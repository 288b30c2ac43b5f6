/*
 * Button style choices; Primary is zero, so it is the default.
 */
namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public enum ButtonVariant
    {
        Primary,
        Secondary,
        Link
    }
}
