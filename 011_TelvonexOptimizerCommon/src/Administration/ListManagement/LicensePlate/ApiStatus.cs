/*
 * Three-state result: no support, an empty list, or a list holding plates.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    public enum ApiStatus
    {
        Unsupported,
        ListEmpty,
        HasPlates
    }
}
