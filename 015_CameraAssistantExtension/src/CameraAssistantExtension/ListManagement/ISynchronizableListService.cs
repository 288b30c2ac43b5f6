/*
 * Defines contracts for services that manage lists of elements: a filter that tests one element,
 * and operations to cache, read, save and delete lists, sync them to devices and convert elements
 * to and from file text.
 */
namespace CameraAssistantExtension.ListManagement
{
    internal interface IListElementFilter<T> where T : ListElement
    {
        bool IsMatch(T listElement);
    }

    internal interface ISynchronizableListService<T> where T : ListElement
    {
        void RefreshCache();

        System.Collections.Generic.List<SynchronizableList<T>> GetLists(bool onlyMyLists);
        System.Guid SaveList(SynchronizableList<T> list);

        void DeleteList(SynchronizableList<T> list);

        /// <summary>
        /// Takes a cancellation token so that the caller can stop a long synchronization run.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeviceState>> SynchronizeAllAsync(System.Threading.CancellationToken ct);

        System.Threading.Tasks.Task<System.Collections.Generic.List<DeviceState>> GetDeviceStatesAsync(System.Collections.Generic.List<VideoOS.Platform.FQID> devices);


        System.Collections.Generic.List<T> ImportElements(string fileContent);
        string ExportElement(System.Collections.Generic.List<T> listElements);


        bool HasRoleSettingsOnListLevel();
    }
}
