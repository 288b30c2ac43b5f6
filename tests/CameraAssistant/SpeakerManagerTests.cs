/*
 * Runs the speaker management services against a freshly built SpeakerSite. It covers legacy audio
 * groups driven by AudioGroupController (listing clips, setting volume, uploading, removing and
 * reporting errors), zones built by ZoneHandler and kept through AudioConfigurationService, and
 * the pro audio manager path through AampConfigHelperService and AudioTargetClientManager. Each
 * test opens its site in a using block so every server it starts is disposed afterwards. The xUnit
 * collection attribute keeps these tests from running in parallel with the others in that
 * collection, which share static client managers. Results are checked through the calls each
 * CameraServer records and through its parameter list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Legacy.ZoneManager;
using CameraAssistantExtension.Speaker.Pro.Models;
using CameraAssistantExtension.Speaker.Pro.Services;
using CameraAssistantExtension.Speaker.Pro.ViewModels;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class SpeakerManagerTests
    {
        /// <summary>
        /// Asks the device state for one parameter group with the same action=list and group=key
        /// pair a parameter list request carries, and trims the reply so a test can compare a
        /// single line such as "root.AudioSource.A0.OutputGain=-18" exactly.
        /// </summary>
        private static string Parameter(Stubs.Camera.CameraServer device, string key)
        {
            return device.State.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = key }).Trim();
        }

        [Fact]
        public void LegacyGroupListsTheClipsOfAllItsSpeakersAndSetsTheirVolumeThroughDriverCommands()
        {
            using (var site = new SpeakerSite())
            {
                // Lobby comes first, so the group's Id below is the lobby speaker's FQID.
                var speakers = new List<FQID> { site.Fqid(SpeakerSite.LobbySpeakerId), site.Fqid(SpeakerSite.YardSpeakerId) };
                var group = new AudioGroup { Id = speakers[0], Name = "Front", SpeakerList = speakers, Volume = 50 };
                var controller = new AudioGroupController();
                controller.RegisterAudioGroup(group);

                // With the default arguments only clips found on every speaker are returned: Lobby
                // holds Chime and Closing, Yard only Chime, so the result is Chime alone.
                var onAll = controller.ListClipsOnSpeakersAsync(group, speakers).Result;
                // Passing true as the fourth argument also returns clips found on some of the
                // speakers, flagged IsPartiallyUploaded; Closing exists on Lobby only.
                var onAny = controller.ListClipsOnSpeakersAsync(group, speakers, default, true).Result;
                // Applies the group's Volume of 50 to both speakers through driver commands.
                controller.AdjustVolumeAsync(group, speakers).Wait();

                Assert.Equal(new[] { "Chime" }, onAll.Select(c => c.Name));
                Assert.True(onAny.Single(c => c.Name == "Closing").IsPartiallyUploaded);
                // 50 % of the seven gain levels is the fourth.
                Assert.Equal("root.AudioSource.A0.OutputGain=-18", Parameter(site.Lobby, "AudioSource.A0.OutputGain"));
                Assert.Equal("root.AudioSource.A0.OutputGain=-18", Parameter(site.Yard, "AudioSource.A0.OutputGain"));
                // Reading the volume back gives the same 50, so the gain written above maps back
                // to the group's value.
                Assert.Equal(50, controller.GetCurrentVolumeAsync(group).Result);

                // On Yard, Chime is clip M0, which is why the recorded command carries index 0.
                controller.RemoveClipOnSpeakersAsync(group, speakers, onAll.Single()).Wait();
                Assert.Contains("mediaclip remove 0 Chime", site.Yard.Apis.Performed);
                // After Chime is gone, Closing is still on Lobby only and so is left out of the
                // all-speakers listing, which becomes empty.
                Assert.Empty(controller.ListClipsOnSpeakersAsync(group, speakers).Result);
            }
        }

        [Fact]
        public void AClipUploadedToAGroupReachesEachOfItsSpeakersAndIsRemovedAgain()
        {
            using (var site = new SpeakerSite())
            {
                // The clip is written into the site's temporary folder, which is then passed to
                // the upload as the source folder.
                var folder = Path.GetDirectoryName(site.Site.FilePath);
                // Four bytes give the upload a file with content to send.
                File.WriteAllBytes(Path.Combine(folder, "Doorbell.au"), new byte[] { 0x2e, 0x73, 0x6e, 0x64 });
                var speakers = new List<FQID> { site.Fqid(SpeakerSite.LobbySpeakerId), site.Fqid(SpeakerSite.YardSpeakerId) };
                var group = new AudioGroup { Id = speakers[0], Name = "Front", SpeakerList = speakers };
                var controller = new AudioGroupController();
                controller.RegisterAudioGroup(group);

                // The speaker manager's screen runs the uploads on its UI thread: their continuations take turns there.
                WinFormsThread.Run(() =>
                {
                    var upload = controller.UploadClipOnSpeakersAsync(group, speakers, folder, "Doorbell.au");
                    // Pumping messages with DoEvents instead of blocking lets continuations queued
                    // to this thread run; Wait afterwards only rethrows a failure of the finished
                    // task.
                    while (!upload.IsCompleted)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                    upload.Wait();
                });
                // Single fails the test unless the all-speakers listing shows Doorbell exactly
                // once after the upload.
                var doorbell = controller.ListClipsOnSpeakersAsync(group, speakers).Result.Single(c => c.Name == "Doorbell");

                Assert.Contains("mediaclip upload Doorbell", site.Lobby.Apis.Performed);
                Assert.Contains("mediaclip upload Doorbell", site.Yard.Apis.Performed);
                controller.RemoveClipOnSpeakersAsync(group, speakers, doorbell).Wait();
                // Each Parameter call returns the whole MediaClip group of a speaker, so
                // concatenating both checks that neither speaker still lists the clip.
                Assert.DoesNotContain("Doorbell", Parameter(site.Lobby, "MediaClip") + Parameter(site.Yard, "MediaClip"));
            }
        }

        [Fact]
        public void AnUnreachableSpeakerIsReportedAndLeftOutOfTheGroupsClips()
        {
            using (var site = new SpeakerSite())
            {
                var speakers = new List<FQID> { site.Fqid(SpeakerSite.LobbySpeakerId), site.Fqid(SpeakerSite.YardSpeakerId) };
                var group = new AudioGroup { Id = speakers[0], Name = "Front", SpeakerList = speakers };
                var controller = new AudioGroupController();
                controller.RegisterAudioGroup(group);
                var errors = new List<AudioException>();
                // The event's sender is the AudioException itself, hence the cast of s rather than
                // of the event arguments.
                controller.OnErrorOccurred += (s, e) => errors.Add((AudioException)s);
                // Disposing the yard's CameraServer makes that speaker unreachable while it stays
                // in the group.
                site.Yard.Dispose();

                var clips = controller.ListClipsOnSpeakersAsync(group, speakers).Result;

                // The listing still completes; with only Lobby answering the result is Lobby's two
                // clips instead of being emptied by the missing speaker. Sorting keeps the check
                // independent of the order clips come back in.
                Assert.Equal(new[] { "Chime", "Closing" }, clips.Select(c => c.Name).OrderBy(n => n));
                // Exactly one error is raised, and it names the yard speaker.
                Assert.Equal(SpeakerSite.YardSpeakerId, Assert.Single(errors).SpeakerFqid.ObjectId);
            }
        }

        [Fact]
        public void AZoneMadeFromAFoldersSpeakersIsKeptInTheStoreAndItsLeaderTakesThePeers()
        {
            using (var site = new SpeakerSite())
            {
                var lobby = site.Fqid(SpeakerSite.LobbySpeakerId);
                var yard = site.Fqid(SpeakerSite.YardSpeakerId);
                var folderId = Guid.NewGuid();
                // The folder group gets an FQID whose ObjectId is folderId, the same key it is
                // stored under in the map below.
                var folder = new AudioGroup { Id = new FQID(lobby.ServerId, Guid.Empty, folderId, FolderType.UserDefined, Kind.Speaker), Name = "Front", IsFolder = true, SpeakerList = new List<FQID> { lobby, yard } };
                var configuration = new AudioConfiguration { FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup> { [folderId] = folder } };
                foreach (var speaker in new[] { lobby, yard })
                {
                    // Each speaker gets its own group keyed by its ObjectId, with Parent pointing
                    // at the folder and the door camera attached.
                    configuration.FolderToAudioGroupMap[speaker.ObjectId] = new AudioGroup
                    {
                        Id = speaker, Name = speaker == lobby ? "Lobby" : "Yard", Parent = folderId, SpeakerList = new List<FQID> { speaker }, CameraList = new List<FQID> { site.Fqid(SpeakerSite.DoorCameraId) }
                    };
                }
                var store = new AudioConfigurationService();
                store.Save(configuration);

                // The configuration is saved and loaded first so ZoneHandler works on what the
                // store returns.
                configuration = store.Load();
                // SetUpRecreatedZoneAsync changes the loaded configuration object, which is why it
                // is saved again on the next line.
                new ZoneHandler().SetUpRecreatedZoneAsync(new List<FQID> { lobby, yard }, "Front zone", configuration.FolderToAudioGroupMap[folderId], configuration, 40).Wait();
                store.Save(configuration);

                var stored = store.Load();
                // Expected results: a single zone on the folder, led by the first listed speaker
                // (Lobby) and holding both speakers in order; the folder's own SpeakerList
                // emptied; Yard's group stripped of cameras and hidden from the side panel; and
                // Lobby's Audio.Peers parameter now set to Yard's address.
                var zone = Assert.Single(stored.FolderToAudioGroupMap[folderId].ZoneList);
                Assert.Equal("Front zone", zone.Name);
                Assert.Equal(SpeakerSite.LobbySpeakerId, zone.Leader.ObjectId);
                Assert.Equal(new[] { SpeakerSite.LobbySpeakerId, SpeakerSite.YardSpeakerId }, zone.SpeakerList.Select(s => s.ObjectId));
                Assert.Empty(stored.FolderToAudioGroupMap[folderId].SpeakerList);
                Assert.Empty(stored.FolderToAudioGroupMap[SpeakerSite.YardSpeakerId].CameraList);
                Assert.False(stored.FolderToAudioGroupMap[SpeakerSite.YardSpeakerId].ShowInSidePanelList);
                Assert.Equal("root.Audio.Peers=127.0.0.22", Parameter(site.Lobby, "Audio.Peers"));
            }
        }

        [Fact]
        public void ASpeakerThatCannotLeadAZoneRefusesAndIsReported()
        {
            using (var site = new SpeakerSite())
            {
                var lobby = site.Fqid(SpeakerSite.LobbySpeakerId);
                var yard = site.Fqid(SpeakerSite.YardSpeakerId);
                // Yard is made leader; in SpeakerSite only Lobby's parameters include an
                // Audio.Peers entry.
                var zone = new Zone { Name = "Back zone", IdGuid = Guid.NewGuid(), Leader = yard, SpeakerList = new List<FQID> { yard, lobby } };
                var controller = new AudioGroupController();
                controller.RegisterAudioGroup(zone);
                var errors = new List<AudioException>();
                controller.OnErrorOccurred += (s, e) => errors.Add((AudioException)s);

                // CreateZoneAsync reports the refusal by returning false rather than throwing, and
                // raises exactly one error naming Yard.
                Assert.False(controller.CreateZoneAsync(zone).Result);
                Assert.Equal(SpeakerSite.YardSpeakerId, Assert.Single(errors).SpeakerFqid.ObjectId);
            }
        }

        [Fact]
        public void TheProServersFilesAndZonesAreStoredAndAClipPlaysOnAZone()
        {
            using (var site = new SpeakerSite(audioManager: true))
            {
                var store = new AudioProConfigurationService();
                // Registers the audio manager hardware, with its one speaker, as a pro site in the
                // store.
                store.AddOrUpdateSite(new AudioProSite(SpeakerSite.AudioManagerId, new List<Guid> { SpeakerSite.AudioManagerSpeakerId }));
                // Single fails unless the site holds exactly one audio manager hardware item.
                var hardware = ZoneHelper.GetAampHardwareItems().Single();
                var server = new AampServerModel(hardware);
                // Driver commands go through the audio manager's speaker device to the server.
                var helper = new AampConfigHelperService(new DriverCommandSender(site.Fqid(SpeakerSite.AudioManagerSpeakerId)), store);

                // The order matters: server info supplies the site name used to pick the site node
                // from the target tree, and the zones built from that node go into the store
                // before the client manager is refreshed in Pro mode.
                var info = helper.GetServerInfoAsync().Result;
                helper.UpdateAudioFilesAsync(server).Wait();
                var siteNode = ZoneHelper.GetPopulatedAudioProSiteTarget(helper.GetAllTargetsAsync().Result, info.ServerInfo.SiteName);
                store.Zones = ZoneHelper.CreateZoneListForStore(siteNode, server.Id);
                new CommonAudioConfigurationService().AudioManagementMode = AudioManagementMode.Pro;
                AudioTargetClientManager.Refresh();
                var lobby = AudioTargetClientManager.Instance.GetAllAudioTargets().Single(t => t.Name == "Lobby");
                // Lobby is zone-1's display name and Evacuation is file "2" in the server's
                // configuration.
                var evacuation = AudioTargetClientManager.Instance.ListMediaClipsAsync(lobby).Result.Single(c => c.Name == "Evacuation");
                AudioTargetClientManager.Instance.StartAudioClipAsync(lobby, evacuation).Wait();

                Assert.True(info.IsCompatible);
                Assert.Equal(server.PublicKey, site.AudioManager.PublicKey);
                // The one play request sent carries the server's ids, not the names: file "2" and
                // target "zone-1".
                var play = Assert.Single(site.AudioManager.State.Plays);
                Assert.Equal(new[] { "2" }, play["audioFiles"].Select(f => (string)f));
                Assert.Equal(new[] { "zone-1" }, play["targets"].Select(t => (string)t));
            }
        }

        [Fact]
        public void AnUnreachableProServerFailsWithTheGatewayStatusTheConnectionViewShows()
        {
            // The audio manager is configured and its key pinned, but its server is never started.
            using (var site = new SpeakerSite(audioManager: true, serveAudioManager: false))
            {
                var helper = new AampConfigHelperService(new DriverCommandSender(site.Fqid(SpeakerSite.AudioManagerSpeakerId)), new AudioProConfigurationService());

                // Wait wraps the failure in an AggregateException; its InnerException is the
                // driver's exception.
                var fault = Assert.Throws<AggregateException>(() => helper.GetServerInfoAsync().Wait()).InnerException;

                var status = Assert.IsType<AampDriverResponseException>(fault).StatusCode;
                // Either gateway status is accepted for an unreachable server.
                Assert.Contains(status, new[] { HttpStatusCode.GatewayTimeout, HttpStatusCode.BadGateway });
            }
        }
    }
}
