/*
 * Contract for a service that keeps lists of T elements, where T must derive from ListElement. It
 * reads, saves and deletes those lists and pushes them to devices asynchronously, with one
 * DeviceState result per device. It also turns file text into elements and elements back into
 * text.
 */
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    public interface ISynchronizableListService<T> where T : ListElement
    {
        void RefreshCache();
        List<SynchronizableList<T>> GetLists(bool onlyMyLists);
        Guid SaveList(SynchronizableList<T> list);
        void DeleteList(SynchronizableList<T> list);
        Task<List<DeviceState>> SynchronizeAllAsync(CancellationToken ct);
        Task<List<DeviceState>> GetDeviceStatesAsync(List<FQID> devices);
        List<T> ImportElements(string fileContent);
        string ExportElement(List<T> listElements);
    }
}
