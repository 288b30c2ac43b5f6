/*
 * Which part of an object a color applies to; Any is zero.
 */
namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public enum ObjectColor
    {
        Any,
        Vehicle,
        ClothingUpper,
        ClothingLower
    }
}
