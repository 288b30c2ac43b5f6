/*
 * Three internal request command kinds, visible only inside this assembly.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    internal enum AlpvRequestCommand
    {
        New,
        Upload,
        Save
    }
}
