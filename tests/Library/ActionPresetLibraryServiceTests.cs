/*
 * Saves action presets into the shared test site's configuration and reads them back, covering
 * every parameter type, replacement by id, deletion, and refusal of a library whose stored version
 * number is higher. The constructor loads the site before each test. The collection attribute
 * keeps these tests from running in parallel with other tests that use the same process-wide site.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The action preset library kept in the VMS configuration (the stand-in's item store), as the
    /// Management Client saves presets and the event server reads them.
    /// </summary>
    [Collection(LibrarySite.Collection)]
    public class ActionPresetLibraryServiceTests
    {
        public ActionPresetLibraryServiceTests()
        {
            LibrarySite.Load();
        }

        [Fact]
        public void SavedPresetsAreReadBackWithTheirParametersAndSaveDate()
        {
            // Two instances with different constructor flags; what one saves the other reads, so
            // presets must travel through the store, not through an instance's memory.
            var editor = new ActionPresetLibraryService(false);
            var eventServer = new ActionPresetLibraryService(true);
            // Taken before the saves, so the later comparison shows that saving moved the date
            // forward.
            DateTime before = eventServer.GetLatestSaveDate();

            // The FQID of the site's camera, with an empty parent id.
            var camera = new FQID(Configuration.Instance.ServerFQID.ServerId, Guid.Empty, LibrarySite.CameraId, FolderType.No, Kind.Camera);
            var osc = new ActionPreset
            {
                Name = "Wiper",
                ActionType = ActionType.OnScreenControl,
                Parameter = new OscParameter { FeatureName = "Wiper", Cameras = { camera } }
            };
            var clip = new ActionPreset
            {
                Name = "Bark",
                ActionType = ActionType.PlayAudioClip,
                Parameter = new PlayAudioClipParameter { ClipName = "Dog bark", VisualProfileId = 3, AudioManagementMode = AudioManagementMode.Pro }
            };
            var siren = new ActionPreset
            {
                Name = "Alarm",
                ActionType = ActionType.StrobeSiren,
                Parameter = new SirenParameter { ProfileName = "Alarm", Method = SirenMethod.Stop, Sirens = { camera } }
            };

            editor.SaveActionPreset(osc);
            editor.SaveActionPreset(clip);
            editor.SaveActionPreset(siren);

            // Saving a new preset assigns it an id; it was empty before.
            Assert.NotEqual(Guid.Empty, osc.Id);
            Assert.True(eventServer.GetLatestSaveDate() > before);

            var presets = eventServer.GetActionPresets();
            // Looked up by id, because the shared site may already hold presets from other tests.
            var readOsc = (OscParameter)presets.Single(p => p.Id == osc.Id).Parameter;
            Assert.Equal("Wiper", readOsc.FeatureName);
            Assert.Equal(camera, readOsc.Cameras.Single());
            var readClip = (PlayAudioClipParameter)presets.Single(p => p.Id == clip.Id).Parameter;
            // Compares the three fields as one tuple; the casts make the element types match the
            // nullable properties.
            Assert.Equal(("Dog bark", (int?)3, (AudioManagementMode?)AudioManagementMode.Pro), (readClip.ClipName, readClip.VisualProfileId, readClip.AudioManagementMode));
            // Speakers were never set and read back as an empty collection.
            Assert.Empty(readClip.Speakers);
            var readSiren = (SirenParameter)presets.Single(p => p.Id == siren.Id).Parameter;
            Assert.Equal(SirenMethod.Stop, readSiren.Method);
            Assert.Equal(ActionType.StrobeSiren, presets.Single(p => p.Id == siren.Id).ActionType);
        }

        [Fact]
        public void ALibraryWrittenByANewerVersionIsRefused()
        {
            var library = new ActionPresetLibraryService();
            // Makes sure the library item exists in the store before it is fetched below.
            library.SaveActionPreset(new ActionPreset { Name = "Any", ActionType = ActionType.OnScreenControl, Parameter = new OscParameter() });

            // The store item the library service keeps its data in.
            var storeId = new Guid("BCDB976F-038E-47D3-ADE0-59121FAF4FC8");
            var itemKind = new Guid("124390F5-E558-43B8-A3BA-30F276D7053D");
            var libraryId = new Guid("e31d8ef8-19a6-40f7-9036-fc445185fc0b");
            Item stored = Configuration.Instance.GetItemConfiguration(storeId, itemKind, libraryId);
            // The serialized library, which holds a "<Version>1</Version>" element.
            string data = stored.Properties["Data"];
            try
            {
                // Raises the stored version to 2, as a newer writer would.
                stored.Properties["Data"] = data.Replace("<Version>1</Version>", "<Version>2</Version>");
                Configuration.Instance.SaveItemConfiguration(storeId, stored);

                // Both reading and saving refuse the library.
                Assert.Throws<IncompatibleLibraryVersionException>(() => library.GetActionPresets());
                Assert.Throws<IncompatibleLibraryVersionException>(() => library.SaveActionPreset(new ActionPreset()));
            }
            finally
            {
                // Restores the original data, so later tests on the shared site can still read the
                // library.
                stored.Properties["Data"] = data;
                Configuration.Instance.SaveItemConfiguration(storeId, stored);
            }
        }

        [Fact]
        public void SavingAnExistingPresetReplacesItAndDeletingRemovesIt()
        {
            var library = new ActionPresetLibraryService();
            var preset = new ActionPreset { Name = "Focus", ActionType = ActionType.OnScreenControl, Parameter = new OscParameter() };
            library.SaveActionPreset(preset);
            int count = library.GetActionPresets().Count;

            preset.Name = "Refocus";
            // Saving the same preset again, with the same id, replaces the entry, so the count
            // stays the same.
            library.SaveActionPreset(preset);
            Assert.Equal(count, library.GetActionPresets().Count);
            Assert.Equal("Refocus", library.GetActionPresets().Single(p => p.Id == preset.Id).Name);

            // Deletion is matched by id; afterwards no preset with that id remains.
            library.DeleteActionPreset(preset);
            Assert.DoesNotContain(library.GetActionPresets(), p => p.Id == preset.Id);
        }
    }
}
