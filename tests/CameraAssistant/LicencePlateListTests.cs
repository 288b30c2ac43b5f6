/*
 * Tests the licence plate list service against camera sites. Lists are saved into the stored
 * library and pushed to the cameras with SynchronizeAllAsync. The tests then check the per-device
 * results, what each camera received, and each list's synchronised flag after reloading from the
 * store. Every test starts from EmptyService, which deletes the lists left in the shared store. A
 * nested subclass hooks into the push to save an edit while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// Licence plate lists kept in the VMS and synchronised to the plate-list application of the
    /// cameras (the entrance camera runs it, the gate camera doesn't have it).
    /// </summary>
    [Collection("VideoOS site")]
    public class LicencePlateListTests
    {
        /// <summary>
        /// These must equal the ids of the site's entrance and gate cameras.
        /// </summary>
        private static readonly Guid EntranceCameraId = new Guid("5c2a0e00-0000-4000-8000-000000000111");
        private static readonly Guid GateCameraId = new Guid("5c2a0e00-0000-4000-8000-000000000311");
        /// <summary>
        /// Id of the stored library item that holds all lists; the version test opens it directly.
        /// </summary>
        private static readonly Guid LibraryId = new Guid("00E2B621-B5EC-4BD9-A947-48DCE7CC4C66");

        private static AlpvListService EmptyService()
        {
            var service = new AlpvListService();
            service.RefreshCache();
            // Deletes each list returned, so every test starts with an empty store.
            service.GetLists(false).ForEach(service.DeleteList);
            return service;
        }

        private static LicensePlateList List(string name, Guid camera, params (string Plate, LicensePlateListType Type, bool Active)[] plates)
        {
            // Each tuple becomes one element with its plate, list type and active flag, and the
            // list is assigned to the single camera given.
            return new LicensePlateList
            {
                Name = name,
                Devices = new List<FQID> { Configuration.Instance.GetItem(camera, Kind.Camera).FQID },
                Elements = plates.Select(p => new LicensePlateElement { LicensePlate = p.Plate, ListType = p.Type, Active = p.Active }).ToList()
            };
        }

        [Fact]
        public void ASavedListIsSynchronisedToTheCamerasPlateListApplication()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId))
            {
                var service = EmptyService();
                // OFF111 is inactive, VIP777 belongs to the custom list, and ABC123 starts on the
                // allow list.
                service.SaveList(List("Staff", EntranceCameraId,
                    ("ABC123", LicensePlateListType.Allow, true), ("XYZ999", LicensePlateListType.Block, true),
                    ("OFF111", LicensePlateListType.Allow, false), ("VIP777", LicensePlateListType.Custom, true)));
                // A plate on the allow list of one list and the block list of another is blocked.
                service.SaveList(List("Banned", EntranceCameraId, ("ABC123", LicensePlateListType.Block, true)));

                // Both lists use the same camera, so the push returns a single device state.
                var states = service.SynchronizeAllAsync(CancellationToken.None).Result;

                Assert.True(states.Single().Success);
                var lists = site.Camera(CameraAssistantSite.EntranceId).PlateLists;
                // Banned's block entry for ABC123 wins over Staff's allow entry, and inactive
                // OFF111 is left out, so the allow list is empty and the block list holds ABC123
                // and XYZ999.
                Assert.Empty(lists.Saved("allow"));
                Assert.Equal(new[] { "ABC123", "XYZ999" }, lists.Saved("block").OrderBy(p => p));
                Assert.Equal(new[] { "VIP777" }, lists.Saved("custom"));
                // Reloads from the store so the flags checked are the saved ones, not the ones
                // held in memory.
                service.RefreshCache();
                Assert.All(service.GetLists(false), l => Assert.True(l.IsSynchronized));
                // A camera that now holds plates reports HasPlates.
                var deviceState = (LpDeviceState)service.GetDeviceStatesAsync(new List<FQID> { Configuration.Instance.GetItem(EntranceCameraId, Kind.Camera).FQID }).Result.Single();
                Assert.Equal(ApiStatus.HasPlates, deviceState.ApiStatus);
            }
        }

        [Fact]
        public void ACameraWithoutTheApplicationFailsAndItsListStaysUnsynchronised()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId, CameraAssistantSite.GateId))
            {
                var service = EmptyService();
                service.SaveList(List("Gate", GateCameraId, ("GATE01", LicensePlateListType.Allow, true)));
                service.SaveList(List("Entrance", EntranceCameraId, ("ENTR01", LicensePlateListType.Allow, true)));

                // One state per camera, cast to read the device id and error type.
                var states = service.SynchronizeAllAsync(CancellationToken.None).Result.Cast<LpDeviceState>().ToList();

                var gate = states.Single(s => s.Device.ObjectId == GateCameraId);
                Assert.False(gate.Success);
                // The gate's state must carry an error type other than None; which one is not
                // checked.
                Assert.NotEqual(LicensePlateDeviceErrorType.None, gate.ErrorType);
                Assert.True(states.Single(s => s.Device.ObjectId == EntranceCameraId).Success);
                service.RefreshCache();
                var lists = service.GetLists(false);
                // The gate's failure leaves only the Gate list unsynchronised. The Entrance list,
                // pushed in the same run, is marked synchronised.
                Assert.False(lists.Single(l => l.Name == "Gate").IsSynchronized);
                Assert.True(lists.Single(l => l.Name == "Entrance").IsSynchronized);
                Assert.Equal(new[] { "ENTR01" }, site.Camera(CameraAssistantSite.EntranceId).PlateLists.Saved("allow"));
            }
        }

        [Fact]
        public void AListSavedWhileTheListsArePushedKeepsTheEditAndStaysToBeSynchronised()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId))
            {
                var service = EmptyService();
                Guid id = service.SaveList(List("Staff", EntranceCameraId, ("ABC123", LicensePlateListType.Allow, true)));
                // The save runs after the devices have been written and before SynchronizeAllAsync
                // returns, like a user saving while the lists are pushed.
                var syncing = new ListServiceSavingDuringPush(() =>
                {
                    var mine = service.GetLists(false).Single(l => l.Id == id);
                    mine.Name = "Staff and visitors";
                    // The added plate is stamped a minute after now, later than the push.
                    mine.Elements.Add(new LicensePlateElement { LicensePlate = "VIS456", ListType = LicensePlateListType.Allow, LastChanged = DateTime.UtcNow.AddMinutes(1) });
                    // The edited copy is flagged unsynchronised before it is saved.
                    mine.IsSynchronized = false;
                    service.SaveList(mine);
                });

                var states = syncing.SynchronizeAllAsync(CancellationToken.None).Result;

                // The push itself succeeded with the list as it stood before the edit.
                Assert.True(states.Single().Success);
                service.RefreshCache();
                var saved = service.GetLists(false).Single(l => l.Id == id);
                Assert.Equal("Staff and visitors", saved.Name);
                Assert.Equal(new[] { "ABC123", "VIS456" }, saved.Elements.Select(e => e.LicensePlate).OrderBy(p => p));
                // The camera got the list as it was before the edit, so the edit is still to be pushed.
                Assert.False(saved.IsSynchronized);
            }
        }

        [Fact]
        public void ALibraryOfANewerOrAnotherMajorVersionIsNeitherReadNorOverwritten()
        {
            using (new CameraAssistantSite())
            {
                var service = EmptyService();
                service.SaveList(List("Staff", EntranceCameraId, ("ABC123", LicensePlateListType.Allow, true)));
                // Opens the library item directly so its stored version can be changed.
                var store = new MilestoneItemStoreService<ListLibrary<LicensePlateElement>>(LibraryId, true);
                var stored = store.Load();
                // This client stores the library at version 1.1.
                Assert.Equal(new Version(1, 1), stored.Version);
                try
                {
                    // 1.2 is a newer minor version and 0.9 another major version. Both must be
                    // refused for reading and for saving, and the stored version must stay as
                    // written.
                    foreach (var version in new[] { new Version(1, 2), new Version(0, 9) })
                    {
                        stored.Version = version;
                        store.Save(stored);

                        Assert.Throws<IncompatibleLibraryVersionException>(() => service.RefreshCache());
                        Assert.Throws<IncompatibleLibraryVersionException>(() => service.SaveList(List("New", EntranceCameraId)));
                        Assert.Equal(version, store.Load().Version);
                    }

                    // An older library of the same major version is read, and saved at this client's version.
                    stored.Version = new Version(1, 0);
                    // 1.0 shares major version 1 and is older, so it is read and rewritten as 1.1
                    // on the next save.
                    store.Save(stored);
                    service.RefreshCache();
                    service.SaveList(List("New", EntranceCameraId));
                    Assert.Equal(new Version(1, 1), store.Load().Version);
                    // The library read at 1.0 keeps Staff, and New was added to it.
                    Assert.Equal(new[] { "New", "Staff" }, service.GetLists(false).Select(l => l.Name).OrderBy(n => n));
                }
                finally
                {
                    // Restores version 1.1 even after a failed assertion, so later tests can read
                    // the library.
                    stored = store.Load();
                    stored.Version = new Version(1, 1);
                    store.Save(stored);
                }
            }
        }

        /// <summary>The list service of a client whose user saves a list while the lists are pushed.</summary>
        private sealed class ListServiceSavingDuringPush : AlpvListService
        {
            private readonly Action saveDuringPush;

            public ListServiceSavingDuringPush(Action saveDuringPush)
            {
                this.saveDuringPush = saveDuringPush;
            }

            /// <summary>
            /// The save is run only after the base push has finished, so the cameras got the list
            /// as it was before the edit and the states come back to SynchronizeAllAsync
            /// afterwards.
            /// </summary>
            protected override async Task<List<DeviceState>> SynchronizeToDevicesAsync(List<FQID> devices)
            {
                var states = await base.SynchronizeToDevicesAsync(devices);
                saveDuringPush();
                return states;
            }
        }
    }
}
