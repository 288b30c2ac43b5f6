/*
 * Device categories; Generic is zero, the default for an unset value.
 */
namespace Telvonex.OptimizerCommon.Util
{
    public enum DeviceType
    {
        Generic,
        Radar,
        Speaker,
        Camera,
        Output,
        Microphone
    }
}
