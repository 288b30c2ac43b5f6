/*
 * Comparison a numeric converter applies; Equals is zero.
 */
namespace Telvonex.OptimizerCommon.UI.Wpf.Converters
{
    public enum NumericConverterOperators
    {
        Equals,
        GreaterThanOrEquals,
        GreaterThan,
        LessThanOrEquals,
        LessThan
    }
}
