/*
 * Tests one list element against a condition its implementer defines.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    public interface IListElementFilter<T> where T : ListElement
    {
        bool IsMatch(T listElement);
    }
}
