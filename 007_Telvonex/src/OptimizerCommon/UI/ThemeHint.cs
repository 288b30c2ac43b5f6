/*
 * Theme preference in which None means no light or dark hint.
 */
namespace Telvonex.OptimizerCommon.UI
{
    enum ThemeHint
    {
        None,
        Light,
        Dark
    }
}
