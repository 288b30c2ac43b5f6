/*
 * Exercises the license plate list service on the shared test site. The constructor loads the
 * site, makes a service, refreshes its cache and deletes every list, so each test starts with no
 * lists. One test edits the stored list library directly through a second item store service with
 * the library's id, acting as another client, and checks that the service's save merges rather
 * than overwrites. The others check the synchronization flag after a delete, and that plates
 * survive an export and import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Persistence;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// License plate lists kept by the list service in the VMS configuration and marked for
    /// synchronizing to their devices. Another client's edits are made in the store directly.
    /// </summary>
    [Collection(LibrarySite.Collection)]
    public class ListSyncTests
    {
        /// <summary>
        /// Id of the store item that holds the lists; the second client below loads the same item.
        /// </summary>
        private static readonly Guid LibraryId = new Guid("00E2B621-B5EC-4BD9-A947-48DCE7CC4C66");

        private readonly AlpvListService service;

        public ListSyncTests()
        {
            // The service talks to the site that is loaded when it is made.
            LibrarySite.Load();
            service = new AlpvListService();
            // Refreshes first, so the cleanup also sees lists that earlier tests left in the
            // store.
            service.RefreshCache();
            foreach (var list in service.GetLists(false))
            {
                service.DeleteList(list);
            }
        }

        [Fact]
        public void SavingMergesTheCallersChangesIntoWhatOthersSavedMeanwhile()
        {
            // SaveList returns the id the new list is stored under.
            Guid id = service.SaveList(NewList("Gate", Camera(1), "ABC123", "XYZ999"));
            var mine = service.GetLists(false).Single(l => l.Id == id);

            var otherClient = new MilestoneItemStoreService<ListLibrary<LicensePlateElement>>(LibraryId);
            var library = otherClient.Load();
            // The other client adds OTHER1 to the stored copy, out of sight of this service.
            library.Lists.Single(l => l.Id == id).Elements.Add(new LicensePlateElement { LicensePlate = "OTHER1" });
            otherClient.Save(library);

            mine.Name = "Main gate";
            // This side drops XYZ999 and adds MINE22, changing an older copy that lacks OTHER1.
            mine.Elements.RemoveAll(e => e.LicensePlate == "XYZ999");
            mine.Elements.Add(new LicensePlateElement { LicensePlate = "MINE22", LastChanged = DateTime.UtcNow.AddMinutes(1) });
            service.SaveList(mine);

            // Refreshes, so the result below comes from the store and not from the cache.
            service.RefreshCache();
            var saved = service.GetLists(false).Single(l => l.Id == id);
            Assert.Equal("Main gate", saved.Name);
            // Start {ABC123, XYZ999}; the other client adds OTHER1; this side removes XYZ999 and
            // adds MINE22; the merge gives ABC123, MINE22 and OTHER1 in sorted order.
            Assert.Equal(new[] { "ABC123", "MINE22", "OTHER1" }, saved.Elements.Select(e => e.LicensePlate).OrderBy(p => p));
            // The merged list comes back as a license plate list, not as a base list.
            Assert.IsType<LicensePlateList>(saved);
        }

        [Fact]
        public void DeletingAListMarksTheListsSharingItsDevicesForSynchronizing()
        {
            // Shared and Deleted use camera 1 and Apart uses camera 2; all three start as
            // synchronized.
            var shared = NewList("Shared", Camera(1), "AAA111");
            shared.IsSynchronized = true;
            var deleted = NewList("Deleted", Camera(1), "BBB222");
            deleted.IsSynchronized = true;
            var apart = NewList("Apart", Camera(2), "CCC333");
            apart.IsSynchronized = true;
            foreach (var list in new[] { shared, deleted, apart })
            {
                service.SaveList(list);
            }

            // Looked up through the service by name, so the copy passed in is the stored one.
            service.DeleteList(service.GetLists(false).Single(l => l.Name == "Deleted"));

            var lists = service.GetLists(false);
            Assert.Equal(new[] { "Apart", "Shared" }, lists.Select(l => l.Name).OrderBy(n => n));
            // Shared shares camera 1 with the deleted list, so it is no longer marked
            // synchronized; Apart keeps its flag.
            Assert.False(lists.Single(l => l.Name == "Shared").IsSynchronized);
            Assert.True(lists.Single(l => l.Name == "Apart").IsSynchronized);
        }

        [Fact]
        public void ExportedPlatesImportBackAndRowsOfDifferentLengthAreRefused()
        {
            var elements = new List<LicensePlateElement>
            {
                new LicensePlateElement { LicensePlate = "ABC123", Owner = "Ann", Comment = "van", Active = false },
                new LicensePlateElement { LicensePlate = "DEF456", Owner = "Bob", Comment = string.Empty, Active = true }
            };

            // Export to text and import it again; Active false must survive along with an empty
            // comment.
            var imported = service.ImportElements(service.ExportElement(elements));

            Assert.Equal(elements.Select(e => (e.LicensePlate, e.Owner, e.Comment, e.Active)),
                imported.Select(e => (e.LicensePlate, e.Owner, e.Comment, e.Active)));
            // The first row has two fields and the second has three, so the import refuses them.
            Assert.Throws<LicensePlateImportExportException>(() =>
                service.ImportElements("ABC123,Ann" + Environment.NewLine + "DEF456,Bob,comment"));
        }

        private static LicensePlateList NewList(string name, FQID device, params string[] plates)
        {
            return new LicensePlateList
            {
                Name = name,
                Devices = new List<FQID> { device },
                Elements = plates.Select(p => new LicensePlateElement { LicensePlate = p, ListType = LicensePlateListType.Allow }).ToList()
            };
        }

        private static FQID Camera(int number)
        {
            // Camera(1) gives the id 7b0f3a10-0000-4000-8000-000000000111; numbers above 9 would
            // make the last group longer than 12 digits.
            return new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty, new Guid("7b0f3a10-0000-4000-8000-000000000" + number + "11"), FolderType.No, Kind.Camera);
        }
    }
}
