/*
 * Checks that presets saved through the library service are what the preset service lists and what
 * the event-server item manager loads. It also checks that a stored library whose version is
 * higher than the code supports blocks both reading and saving. Each test first empties the
 * library and saves presets. It then reads them back through a separate service instance, so the
 * asserts see what reached the store. The item manager is built per action type and loads its
 * items when UpdateItems runs.
 */
using System;
using System.Linq;
using CameraAssistantExtension.ActionManager.Services;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using VideoOS.Platform;
using Telvonex.EventServer.Actions;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// Action presets edited on the Actions node are kept in the preset library, where the
    /// event-server plug-in finds them as items of their action type.
    /// </summary>
    [Collection("VideoOS site")]
    public class ActionPresetTests
    {
        /// <summary>
        /// Id under which the second test opens the library's store directly, to rewrite its
        /// version field.
        /// </summary>
        private static readonly Guid LibraryItemId = new Guid("e31d8ef8-19a6-40f7-9036-fc445185fc0b");

        /// <summary>
        /// Deletes every stored preset so each test starts from an empty library; ToList takes the
        /// list first, so deleting doesn't change the sequence being walked.
        /// </summary>
        private static ActionPresetLibraryService EmptyLibrary()
        {
            var library = new ActionPresetLibraryService();
            foreach (var preset in library.GetActionPresets().ToList())
            {
                library.DeleteActionPreset(preset);
            }
            return library;
        }

        private static ActionPresetItemManager EventServerItems(ActionType type)
        {
            // The item kind comes from the action type's definition, so the type must have a
            // definition with a custom action element; UpdateItems loads the stored presets before
            // GetItems is called.
            var manager = new ActionPresetItemManager(type, ActionTypeDefinitionRepository.GetDefinition(type).CustomActionElement.Kind);
            manager.UpdateItems();
            return manager;
        }

        [Fact]
        public void ASavedPresetIsListedByTypeAndFoundByTheEventServerPlugin()
        {
            using (var site = new CameraAssistantSite())
            {
                var camera = Configuration.Instance.GetItem(new Guid("5c2a0e00-0000-4000-8000-000000000111"), Kind.Camera).FQID;
                var library = EmptyLibrary();
                library.SaveActionPreset(new ActionPreset { Name = "Siren at the gate", ActionType = ActionType.StrobeSiren, Parameter = new SirenParameter { ProfileName = "Intruder", Sirens = { camera } } });
                library.SaveActionPreset(new ActionPreset { Name = "Text on", ActionType = ActionType.OnScreenControl, Parameter = new OscParameter { FeatureName = "textOn", Cameras = { camera } } });
                library.SaveActionPreset(new ActionPreset { Name = "Evacuate", ActionType = ActionType.PlayAudioClip, Parameter = new PlayAudioClipParameter { ClipName = "Evacuate" } });
                // This preset is saved but must not appear in the list below. The other three are
                // expected in an order that is neither their save order nor their name order.
                library.SaveActionPreset(new ActionPreset { Name = "Old kind", ActionType = ActionType.Unknown });

                var presets = new ActionPresetService().GetActionPresets();

                Assert.Equal(new[] { "Text on", "Evacuate", "Siren at the gate" }, presets.Select(p => p.Name));
                Assert.Equal(camera, ((OscParameter)presets[0].Parameter).Cameras.Single());
                Assert.Equal(new[] { "Text on" }, EventServerItems(ActionType.OnScreenControl).GetItems().Select(i => i.Name));
                var siren = EventServerItems(ActionType.StrobeSiren).GetItems().Single();
                // The event-server item for a preset carries the preset's own id as its object id,
                // so both sides name the same preset.
                Assert.Equal(presets[2].Id, siren.FQID.ObjectId);
            }
        }

        [Fact]
        public void ALibraryOfANewerVersionIsNeitherReadNorOverwritten()
        {
            using (new CameraAssistantSite())
            {
                EmptyLibrary().SaveActionPreset(new ActionPreset { Name = "Text on", ActionType = ActionType.OnScreenControl, Parameter = new OscParameter { FeatureName = "textOn" } });
                var items = EventServerItems(ActionType.OnScreenControl);
                var store = new MilestoneItemStoreService<ActionPresetLibrary>(LibraryItemId, true);
                var stored = store.Load();
                // Moves the stored version one past the version the code supports.
                stored.Version = ActionPresetLibraryService.LibraryVersion + 1;
                store.Save(stored);

                Assert.Throws<IncompatibleLibraryVersionException>(() => new ActionPresetService().GetActionPresets());
                Assert.Throws<IncompatibleLibraryVersionException>(() => new ActionPresetLibraryService().SaveActionPreset(new ActionPreset { Name = "New", ActionType = ActionType.OnScreenControl }));
                // Reading the raw store shows that the rejected save left the higher version in
                // place.
                Assert.Equal(ActionPresetLibraryService.LibraryVersion + 1, store.Load().Version);
                // The event server keeps the items it had.
                items.UpdateItems();
                Assert.Equal(new[] { "Text on" }, items.GetItems().Select(i => i.Name));

                // Puts the supported version back so the library is readable again once the test
                // ends.
                stored.Version = ActionPresetLibraryService.LibraryVersion;
                store.Save(stored);
            }
        }
    }
}
