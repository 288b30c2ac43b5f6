using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.RoleSettings;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Util;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// Base for list services that keep one library of lists per library id. The cache and the
    /// per-library semaphore are static, so every instance for the same library id shares them.
    /// </summary>
    public abstract class SynchronizableListService<T> : ISynchronizableListService<T> where T : ListElement
    {
        /// <summary>
        /// Keyed by library id. A list is only held in memory after RefreshCache or SaveList.
        /// GetLists and DeleteList index this dictionary directly, so they throw if no entry exists
        /// for the id.
        /// </summary>
        private static Dictionary<Guid, List<SynchronizableList<T>>> cachedLists = new Dictionary<Guid, List<SynchronizableList<T>>>();
        /// <summary>
        /// One semaphore per library with a count of 1, so only one SynchronizeAllAsync runs at a
        /// time for each library.
        /// </summary>
        private static Dictionary<Guid, SemaphoreSlim> syncLock = new Dictionary<Guid, SemaphoreSlim>();

        private IObjectStoreService<ListLibrary<T>> libraryStoreService;
        private readonly IPermissionItemCollection permissionItemCollection = new LpSitePermissionItemCollection();
        private readonly IUserConfigurationService userConfigService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
        private IRolePermissionService rolePermissionService = new RolePermissionService();

        private Guid libraryId;

        public SynchronizableListService(Guid libraryId)
        {
#pragma warning disable CS0618
            libraryStoreService = new MilestoneItemStoreService<ListLibrary<T>>(libraryId, true);
#pragma warning restore CS0618
            this.libraryId = libraryId;

            // Reads the store only the first time a library id is seen. Later instances reuse the
            // shared cache and see earlier edits without reloading.
            if (!cachedLists.ContainsKey(libraryId))
            {
                RefreshCache();
            }

            if (!syncLock.ContainsKey(libraryId))
            {
                syncLock[libraryId] = new SemaphoreSlim(1);
            }
        }

        /// <summary>
        /// Builds a throwaway element only to read the version it reports, so T needs a public
        /// parameterless constructor.
        /// </summary>
        private Version CurrentVersion => ((T)Activator.CreateInstance(typeof(T))).CurrentVersion;

        public void RefreshCache()
        {
            cachedLists[libraryId] = GetListsFromDb();
        }

        public List<SynchronizableList<T>> GetLists(bool onlyMyLists)
        {
            // Hands out clones so callers can change lists without touching the cached copy.
            // SaveList depends on that cached copy as its baseline for the merge.
            List<SynchronizableList<T>> allLists = cachedLists[libraryId].Select(l => CloneList(l)).ToList();
            if (onlyMyLists)
            {
                allLists = GetOnlyMyLists(allLists);
            }

            return allLists;
        }

        public void DeleteList(SynchronizableList<T> list)
        {
            DeleteListFromDb(list);
            cachedLists[libraryId].RemoveAll(l => l.Id == list.Id);
            permissionItemCollection.Remove(list.Id);
        }

        /// <summary>
        /// Merges against both the stored and the cached copy, so only what the caller changed
        /// since reading the cache overwrites the store. Edits saved in between by others are kept.
        /// </summary>
        public Guid SaveList(SynchronizableList<T> newList)
        {
            Guid savedId;
            var dbLists = GetListsFromDb();
            var dbIndex = dbLists.IndexOf(newList);
            // A list missing from the store also counts as a name change, so a new list gets a
            // permission item.
            var nameUpdated = dbIndex < 0 || dbLists[dbIndex].Name != newList.Name;
            
            var cacheIndex = cachedLists[libraryId].IndexOf(newList);
            // When either baseline is missing there is nothing to diff against, and the caller's
            // list is written as it is.
            if (dbIndex < 0 || cacheIndex < 0)
            {
                // This is a new list
                savedId = SaveListToDb(newList);
            }
            else
            {
                var mergedList = GetMergedList(newList, cachedLists[libraryId][cacheIndex], dbLists[dbIndex]);
                savedId = SaveListToDb(mergedList);
            }

            if (cacheIndex < 0)
            {
                cachedLists[libraryId].Add(CloneList(newList));
            }
            else
            {
                // The cache takes the caller's list, not the merged one, so fields written by
                // others show only after a refresh.
                cachedLists[libraryId][cacheIndex] = CloneList(newList);
            }

            // Only admins create permission items. A list saved by someone else gets none until an
            // admin saves it.
            if (userConfigService.IsAdmin())
            {
                if (nameUpdated)
                {
                    permissionItemCollection.Add(savedId, newList.Name);
                }
            }

            return savedId;
        }

        public async Task<List<DeviceState>> SynchronizeAllAsync(CancellationToken ct)
        {
            // Reads the lists after taking the lock, so lists saved while another sync was
            // running are picked up by this pass.
            List<SynchronizableList<T>> unsyncLists;

            await syncLock[libraryId].WaitAsync();
            try
            {
                unsyncLists = GetListsFromDb().Where(l => !l.IsSynchronized).ToList();
                if (ct.IsCancellationRequested)
                {
                    return new List<DeviceState>();
                }
                
                // Each device is pushed to only once, even if several unsynchronized lists name
                // it.
                var devices = unsyncLists.SelectMany(d => d.Devices).Distinct().ToList();
                // SaveList replaces a list's cached copy, so a list saved during the push has
                // another copy afterwards.
                var pushedCopies = cachedLists[libraryId].ToList();
                List<DeviceState> results = await SynchronizeToDevicesAsync(devices);
                var faultyDevices = results.Where(r => !r.Success).Select(r => r.Device).ToList();

                foreach (var list in unsyncLists)
                {
                    // Starts from the current cached copy so edits saved during the push are kept.
                    var current = cachedLists[libraryId].FirstOrDefault(l => l.Equals(list));
                    if (current == null)
                    {
                        continue;
                    }

                    var updatedList = CloneList(current);
                    // A list counts as synchronized only if none of its devices failed and it was
                    // not saved again during the push. For example, a list on devices A and B with
                    // B failing stays unsynchronized.
                    updatedList.IsSynchronized = pushedCopies.Any(l => ReferenceEquals(l, current)) && !updatedList.Devices.Any(d => faultyDevices.Contains(d) || !devices.Contains(d));
                    SaveList(updatedList);
                }

                // SaveList puts the caller's objects into the cache. Reading the sync flags back
                // from the store keeps the cache matching what was written.
                UpdateCacheWithSyncStateFromDb();

                return results;
            }
            finally
            {
                syncLock[libraryId].Release();
            }
        }

        /// <summary>
        /// Overridden by each subclass to get device specific list synchronization states
        /// </summary>
        public abstract Task<List<DeviceState>> GetDeviceStatesAsync(List<FQID> devices);

        /// <summary>
        /// Each subclass must implement functionality to import external lists
        /// </summary>
        public abstract List<T> ImportElements(string fileContent);
        
        /// <summary>
        /// Each subclass must implement functionality to export lists
        /// </summary>
        public abstract string ExportElement(List<T> listElements);

        /// <summary>
        /// Each subclass must implement functionality to sync a list to its device types
        /// </summary>
        protected abstract Task<List<DeviceState>> SynchronizeToDevicesAsync(List<FQID> devices);

        /// <summary>
        /// Each subclass must implement functionality to return an instance of its associated list
        /// </summary>
        protected abstract SynchronizableList<T> CloneList(SynchronizableList<T> list);
        

        protected List<SynchronizableList<T>> GetListsFromDb()
        {
            List<SynchronizableList<T>> allLists = LoadLibrary().Lists;
            // Ordered by name, so the cache and GetLists return lists sorted by name.
            return allLists.OrderBy(l => l.Name).ToList();
        }
        
        private void UpdateCacheWithSyncStateFromDb()
        {
            var lists = GetListsFromDb();
            foreach (var list in cachedLists[libraryId])
            {
                var storedList = lists.FirstOrDefault(l => l.Equals(list));
                if (storedList != null)
                {
                    list.IsSynchronized = storedList.IsSynchronized;
                }
            }
        }

        [Localizable(false)]
        private List<SynchronizableList<T>> GetOnlyMyLists(List<SynchronizableList<T>> allLists)
        {
            var shownLists = allLists.ToList();
            if (!shownLists.Any())
            {
                return shownLists;
            }
            
            if (!userConfigService.IsAdmin())
            {
                // Non-admins see a list only when they hold both edit and read permission on it.
                // Read alone is not enough.
                shownLists = shownLists.Where(l => permissionItemCollection.HasPermission(l.Id, LpSitePermissionItemCollection.EditActionId)
                                                    && permissionItemCollection.HasPermission(l.Id, LpSitePermissionItemCollection.ReadActionId)).ToList();
            }
            else
            {
                // Admin must be able to see all license plate lists on their device, while non-admin may
                // have lp lists before a clearance level feature was available. Legacy accounts
                // are primarily to be found within the WES client. To maintain compatibility, a conversion
                // from lp list id + user role ids into standard MIP permissions must be done. If an admin
                // edits (=saves) a legacy list, it will automatically be upgraded at that time.
                //
                // Note a side effect of this approach is that if no list is saved after an upgrade,
                // then the normal users won't be able to see their lists. This can be fixed by an admin
                // giving the user role general permissions to read/edit on the LP list area.
                ConvertToMIPRoleSettings(shownLists);
            }
            
            return shownLists;
        }

        private void ConvertToMIPRoleSettings(List<SynchronizableList<T>> lists)
        {
            // Converts only while no permission item exists at all. Once any item is present,
            // legacy role ids on the other lists are ignored.
            if (!permissionItemCollection.GetItems().Any())
            {
                foreach (var list in lists)
                {
                    Item permissionItem = permissionItemCollection.Add(list.Id, list.Name);
                    foreach (string roleId in list.UserRoleIds)
                    {
                        SecurityAccess.SetPermittedAction(roleId, permissionItem, LpSitePermissionItemCollection.EditActionId, true);
                        SecurityAccess.SetPermittedAction(roleId, permissionItem, LpSitePermissionItemCollection.ReadActionId, true);
                    }
                }
            }
        }

        /// <summary>
        /// Three-way merge: every difference between newList and cachedList (the caller's baseline)
        /// is applied onto dbList, and the result is stored.
        /// </summary>
        private SynchronizableList<T> GetMergedList(SynchronizableList<T> newList, SynchronizableList<T> cachedList, SynchronizableList<T> dbList)
        {
            // List properties
            if (!newList.Name.Equals(cachedList.Name))
            {
                dbList.Name = newList.Name;
            }

            // The devices differ when one is missing from the cached list or the counts differ.
            // Order is ignored.
            if (newList.Devices.Any(d => !cachedList.Devices.Contains(d)) || !(newList.Devices.Count == cachedList.Devices.Count))
            {
                dbList.Devices = newList.Devices;
            }

            if (!(newList.IsSynchronized == cachedList.IsSynchronized))
            {
                dbList.IsSynchronized = newList.IsSynchronized;
            }

            // Elements
            DateTime? lastChange = cachedList?.Elements == null || !cachedList.Elements.Any() ? DateTime.MinValue : cachedList?.Elements?.Max(el => el.LastChanged);
            IEnumerable<T> updatedElements = newList.Elements.Where(el => el.LastChanged > lastChange);
            // Elements that were in the cached list but not in the new one are removed from the
            // store. Elements added by others stay.
            IEnumerable<T> deletedElements = cachedList.Elements.Except(newList.Elements);

            foreach (T el in deletedElements)
            {
                dbList.Elements.Remove(el);
            }

            foreach (T el in updatedElements)
            {
                var index = dbList.Elements.IndexOf(el);
                if (index < 0)
                {
                    dbList.Elements.Add(el);
                }
                else
                {
                    dbList.Elements[index] = el;
                }
            }

            return dbList;
        }

        private Guid SaveListToDb(SynchronizableList<T> list)
        {
            // A default id marks an unsaved list, and it gets a fresh id here.
            if(list.Id == default)
            {
                list.Id = Guid.NewGuid();
            }

            var library = LoadLibrary();
            SynchronizableList<T> dbList = library.Lists.FirstOrDefault(l => l.Id == list.Id);
            if (dbList != null)
            {
                var index = library.Lists.IndexOf(dbList);
                library.Lists[index] = list;
            }
            else
            {
                library.Lists.Add(list);
            }
            // Every save stamps the library with this client's version. A library that LoadLibrary
            // would reject never reaches this point.
            library.Version = CurrentVersion;

            libraryStoreService.Save(library);
            return list.Id;
        }

        private void DeleteListFromDb(SynchronizableList<T> list)
        {
            var library = LoadLibrary();

            // Mark all devices as unsynchronized since deleting a list undermines the previous device sync state,
            // independent of overlapping list devices.
            var unsyncDevices = list.Devices;
            // Any list that shares a device with the deleted list is flagged for a new sync.
            foreach (var l in library.Lists.Where(l => l.Devices.Any(d => unsyncDevices.Contains(d))))
            {
                l.IsSynchronized = false;
            }

            library.Lists.Remove(list);
            libraryStoreService.Save(library);
            // Copies the cleared sync flags into the cache. The cached entry of the deleted list
            // itself is removed by DeleteList.
            UpdateCacheWithSyncStateFromDb();
        }

        [Localizable(false)]
        private ListLibrary<T> LoadLibrary()
        {
            ListLibrary<T> lib = libraryStoreService.Load();

            if (lib.Version == null)
            {
                // A library without a version but with lists is treated as 1.0, while an empty one
                // takes the current version.
                lib.Version = lib.Lists.Any() ? new Version(1, 0) : CurrentVersion;
            }

            // Rejects libraries that are newer or have a different major version. For example,
            // with current version 2.1, versions 2.2 and 1.5 throw and 2.0 loads.
            if (lib.Version > CurrentVersion
                || lib.Version.Major != CurrentVersion.Major)
            {
                throw new IncompatibleLibraryVersionException($"Library version {lib.Version.ToString(2)} not supported by this client ({CurrentVersion.ToString(2)}");
            }

            return lib;
        }
    }
}
