/*
 * Contracts for lists of ListElement subtypes. A filter decides whether an element matches. The
 * service refreshes a cache, gets lists (optionally only the user's own), saves a list and returns
 * its Guid, deletes lists, synchronizes all asynchronously with per-device states, and imports or
 * exports elements as text.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    internal interface IListElementFilter<T> where T : ListElement
    {
        bool IsMatch(T listElement);
    }

    internal interface ISynchronizableListService<T> where T : ListElement
    {
        void RefreshCache();

        List<SynchronizableList<T>> GetLists(bool onlyMyLists);

        System.Guid SaveList(SynchronizableList<T> list);

        void DeleteList(SynchronizableList<T> list);

        Task<List<DeviceState>> SynchronizeAllAsync(CancellationToken ct);

        Task<List<DeviceState>> GetDeviceStatesAsync(List<FQID> devices);

        List<T> ImportElements(string fileContent);

        string ExportElement(List<T> listElements);
    }
}
