/*
 * Tests the operator-side speaker client: SpeakerSidePanelVM playing a clip, bookmarking it and
 * toggling push-to-talk; AudioTargetClientManager finding a speaker by camera;
 * SpeakerToolbarPlugin showing its button only on cameras with a speaker; and the side panel's
 * error text when a pro server cannot be reached. The view model works asynchronously, so tests
 * poll for expected states with WaitFor instead of asserting at once. Stored configuration and the
 * management mode are written before AudioTargetClientManager.Refresh so the client manager starts
 * from them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CameraAssistantExtension.Speaker.Client;
using CameraAssistantExtension.Speaker.Client.VM;
using CameraAssistantExtension.Speaker.Pro.ViewModels;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class SpeakerSidePanelTests
    {
        /// <summary>
        /// Polls every 50 ms for up to 20 seconds; the condition is checked once more afterwards so
        /// a timeout fails the test instead of returning silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>The lobby speaker as a legacy group shown in the side panel, linked to the door camera.</summary>
        private static void StoreLegacyLobby(SpeakerSite site)
        {
            var lobby = site.Fqid(SpeakerSite.LobbySpeakerId);
            var configuration = new AudioConfiguration { FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup>() };
            configuration.FolderToAudioGroupMap[lobby.ObjectId] = new AudioGroup
            {
                Id = lobby, Name = "Lobby", SpeakerList = new List<FQID> { lobby }, CameraList = new List<FQID> { site.Fqid(SpeakerSite.DoorCameraId) }
            };
            // The group and the Legacy mode are both stored before Refresh, so the rebuilt client
            // manager sees them.
            new AudioConfigurationService().Save(configuration);
            new CommonAudioConfigurationService().AudioManagementMode = AudioManagementMode.Legacy;
            AudioTargetClientManager.Refresh();
        }

        [Fact]
        public void TheSidePanelPlaysTheChosenClipAndTalksOnALegacySpeaker()
        {
            using (var site = new SpeakerSite())
            {
                StoreLegacyLobby(site);
                var targets = SpeakerHelper.GetSidePanelSpeakers();
                var door = Configuration.Instance.GetItem(SpeakerSite.DoorCameraId, Kind.Camera).FQID;
                // Passing the door camera makes it the panel's camera, which the played clip is
                // bookmarked on.
                using (var vm = new SpeakerSidePanelVM(targets, door))
                {
                    // Clips load in the background; selecting one before loading finishes would
                    // find nothing.
                    WaitFor(() => vm.IsMediaClipEnabled);
                    vm.SelectedAudioTargetClip = vm.AudioTargetClips.Single(c => c.Name == "Closing");
                    vm.PlayMediaClipCommand.Execute(null);
                    // Closing is clip M1 on Lobby, hence index 1 in the recorded play command.
                    WaitFor(() => site.Lobby.Apis.Performed.Contains("mediaclip play 1 Closing"));
                    // The played clip is bookmarked on the panel's camera.
                    Assert.Contains(BookmarkService.Instance.Created, b => b.GetDeviceFQID.ObjectId == SpeakerSite.DoorCameraId && b.Header == "Audio clip played");

                    // Push-to-talk is only checked to become active between the start and stop
                    // commands.
                    vm.StartPushToTalkCommand.Execute(null);
                    Assert.True(vm.IsPushToTalkActive);
                    vm.StopPushToTalkCommand.Execute(null);

                    Assert.Equal("Lobby", vm.SelectedAudioTarget.Name);
                    // A null ErrorMessage shows that no step above reported a failure.
                    Assert.Null(vm.ErrorMessage);
                }
                // The clip chosen is remembered for the speaker.
                Assert.Equal("Closing", new CommonAudioConfigurationService().GetLastAudioClipForAudioTarget(targets.Single().Id));
            }
        }

        [Fact]
        public void AStoredGroupWithAnEmptyCameraEntryIsStillFoundForItsCamera()
        {
            using (var site = new SpeakerSite())
            {
                var lobby = site.Fqid(SpeakerSite.LobbySpeakerId);
                var configuration = new AudioConfiguration { FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup>() };
                configuration.FolderToAudioGroupMap[lobby.ObjectId] = new AudioGroup
                {
                    Id = lobby, Name = "Lobby", SpeakerList = new List<FQID> { lobby }, CameraList = new List<FQID> { null, site.Fqid(SpeakerSite.DoorCameraId) }
                };
                new AudioConfigurationService().Save(configuration);
                new CommonAudioConfigurationService().AudioManagementMode = AudioManagementMode.Legacy;
                AudioTargetClientManager.Refresh();

                var targets = AudioTargetClientManager.Instance.GetAudioTargetsForCamera(SpeakerSite.DoorCameraId);

                Assert.Equal("Lobby", Assert.Single(targets).Name);
            }
        }

        [Fact]
        public void TheToolbarButtonShowsOnlyOnACameraWithASpeaker()
        {
            using (var site = new SpeakerSite())
            {
                StoreLegacyLobby(site);
                var plugin = new SpeakerToolbarPlugin();
                plugin.Init();
                var onDoor = plugin.GenerateViewItemToolbarPluginInstance();
                // Two toolbar instances come from the same plugin, one for each tile below.
                var onOther = plugin.GenerateViewItemToolbarPluginInstance();

                // Each tile names its camera through the "CameraId" property as a Guid string; the
                // random Guid matches no camera with a speaker.
                onDoor.Init(new Item(new FQID(), "Tile") { Properties = { ["CameraId"] = SpeakerSite.DoorCameraId.ToString() } }, null);
                onOther.Init(new Item(new FQID(), "Tile") { Properties = { ["CameraId"] = Guid.NewGuid().ToString() } }, null);

                Assert.True(onDoor.Visible);
                Assert.False(onOther.Visible);
            }
        }

        [Fact]
        public void APlayOnAnUnreachableProServerShowsTheErrorInTheSidePanel()
        {
            using (var site = new SpeakerSite(audioManager: true, serveAudioManager: false))
            {
                var store = new AudioProConfigurationService();
                store.AddOrUpdateSite(new AudioProSite(SpeakerSite.AudioManagerId, new List<Guid> { SpeakerSite.AudioManagerSpeakerId }));
                // The zone and file are stored directly, since the server is not running to supply
                // them.
                store.Zones = new List<AudioProZone> { new AudioProZone("zone-1", new List<string> { "Main building", "Lobby" }, SpeakerSite.AudioManagerId) };
                store.AudioFiles = new List<AudioProAudioFile> { new AudioProAudioFile("2", "Evacuation", SpeakerSite.AudioManagerId) };
                new CommonAudioConfigurationService().AudioManagementMode = AudioManagementMode.Pro;
                AudioTargetClientManager.Refresh();

                using (var vm = new SpeakerSidePanelVM(AudioTargetClientManager.Instance.GetAllAudioTargets().ToList()))
                {
                    WaitFor(() => vm.IsMediaClipEnabled);
                    vm.PlayMediaClipCommand.Execute(null);

                    WaitFor(() => vm.ErrorMessage != null);
                    // The panel shows the AampServerNotAvailable resource text rather than the raw
                    // exception.
                    Assert.Equal(Telvonex.OptimizerCommon.Properties.Resources.AampServerNotAvailable, vm.ErrorMessage);
                }
            }
        }
    }
}
