/*
 * Kind of a plate list; None is zero, the default when unset.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    public enum LicensePlateListType
    {
        None,
        Allow,
        Block,
        Custom
    }
}
