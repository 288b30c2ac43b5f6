/*
 * Turns one raw filter value string into another string form.
 */
namespace Telvonex.OptimizerCommon.Metadata.Data
{
    public interface IFilterValueConverter
    {
        string GetValue(string value);
    }
}
