/*
 * Two file checks, each returning a bool and giving the error text through an out parameter.
 */
namespace Telvonex.OptimizerCommon.Util
{
    public interface IFileValidationService
    {
        bool IsValid(string fileLocation, out string error);
        bool IsOptimizerSetup(string fileLocation, out string error);
    }
}
