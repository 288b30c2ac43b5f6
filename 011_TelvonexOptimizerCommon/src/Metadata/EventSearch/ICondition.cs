/*
 * Named condition that is evaluated against a SimpleItemList and gives a boolean match result.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    public interface ICondition
    {
        string Name { get; }
        bool MatchAny(SimpleItemList itemHolder);
    }
}
