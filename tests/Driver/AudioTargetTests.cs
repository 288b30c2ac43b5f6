/*
 * Drives the audio manager's zones from the client library side. Each test builds an
 * AudioManagerRig and then a ProAudioSetup. The setup switches the shared audio management mode to
 * Pro, saves a site, zone and audio file that match the rig's site JSON, and refreshes the
 * AudioTargetClientManager singleton. One test runs a saved clip preset through the event-server
 * plug-in's action; the others talk through the client and check the sessions the test server
 * records, including that ending an earlier talk leaves a later one on the same zone streaming.
 * ProAudioSetup is disposed before the rig because of the using order, so the client closes while
 * the driver still answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telvonex.EventServer;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.Stubs.VmsHost;
using Xunit;

namespace Telvonex.Tests.Driver
{
    /// <summary>
    /// The audio manager's zones as the event server and the Smart Client use them: the library's Pro audio
    /// target client reserves through the driver commands the host routes to the loaded driver, then plays a
    /// clip (the event-server plug-in's action) or talks through the VMS speaker controller.
    /// </summary>
    [Collection("VideoOS site")]
    public class AudioTargetTests
    {
        [Fact]
        public void AClipPresetOnAZoneFromTheEventServerReachesTheAudioManager()
        {
            using (var rig = new AudioManagerRig())
            using (new ProAudioSetup(rig))
            {
                // The preset names zone-1 as its target and the clip by name. The saved audio file
                // list maps "Evacuation" to id "2", which the server must then receive.
                new ActionPresetLibraryService().SaveActionPreset(new ActionPreset
                {
                    Name = "Evacuate the lobby",
                    ActionType = ActionType.PlayAudioClip,
                    Parameter = new PlayAudioClipParameter { ClipName = "Evacuation", AudioTargetId = "zone-1", AudioManagementMode = AudioManagementMode.Pro },
                });
                // A separate plug-in load for this event server, apart from the driver the rig's
                // recorder loaded.
                var plugins = PluginLoader.Load(new[] { typeof(WelvaTecDefinition).Assembly.Location });
                plugins.Init();
                var host = new Stubs.VmsHost.EventServer(plugins);
                try
                {
                    host.Start(new Options { Event = true });
                    // The action is found by its display name. Single throws if it is missing or
                    // listed twice.
                    var action = host.ListActions().Single(a => a.Definition.Name == "Telvonex: Audio clip");

                    // The preset's name is passed as the item the action runs on.
                    host.Execute(action.Manager, action.Definition, new[] { "Evacuate the lobby" });

                    var play = Assert.Single(rig.Server.State.Plays);
                    Assert.Equal(new[] { "2" }, play["audioFiles"].Select(f => (string)f));
                    Assert.Equal(new[] { "zone-1" }, play["targets"].Select(t => (string)t));
                }
                finally
                {
                    host.Close();
                    plugins.Close();
                }
            }
        }

        [Fact]
        public void PushToTalkOnAZoneStreamsTheClientsAudioToAnAudioSession()
        {
            using (var rig = new AudioManagerRig())
            using (new ProAudioSetup(rig))
            using (var talk = new CancellationTokenSource(TimeSpan.FromSeconds(1.5)))
            {
                var client = AudioTargetClientManager.Instance;
                var errors = new List<string>();
                // Errors reported by the client are collected instead of thrown, so the test
                // checks that none arrived.
                client.OnAudioActionError += (s, e) => errors.Add(e.Error);

                client.TalkAsync(client.GetAllAudioTargets().Single(t => t.Id == "zone-1"), null, talk.Token).Wait();

                Assert.Empty(errors);
                var session = Assert.Single(rig.Server.State.Sessions);
                Assert.True(session.Frames > 0);
                // Every frame is 320 bytes, so the byte count must be exactly frames × 320; for
                // example, 60 frames give 19200 bytes.
                Assert.Equal(session.Frames * 320, session.Bytes);
                Assert.True(session.Deleted);
                Assert.Equal(new[] { "zone-1" }, session.Request["targets"].Select(t => (string)t));
            }
        }

        [Fact]
        public void AnEarlierTalkEndingLeavesTheTalkThatReplacedItStreaming()
        {
            using (var rig = new AudioManagerRig())
            using (new ProAudioSetup(rig))
            using (var first = new CancellationTokenSource())
            using (var second = new CancellationTokenSource())
            {
                var client = AudioTargetClientManager.Instance;
                var zone = client.GetAllAudioTargets().Single(t => t.Id == "zone-1");
                var firstTalk = client.TalkAsync(zone, null, first.Token);
                // The second talk starts only after the first one's session is streaming. This
                // fixes the sessions' order at index 0 and index 1.
                WaitFor(() => rig.Server.State.Sessions.Count == 1 && rig.Server.State.Sessions[0].Frames > 0);
                var secondTalk = client.TalkAsync(zone, null, second.Token);
                WaitFor(() => rig.Server.State.Sessions.Count == 2 && rig.Server.State.Sessions[1].Frames > 0);

                // Ending the first talk must not touch the second. After the first finishes, the
                // second session must gain more than 10 further frames and stay undeleted.
                first.Cancel();
                firstTalk.Wait();
                var secondSession = rig.Server.State.Sessions[1];
                int frames = secondSession.Frames;
                WaitFor(() => secondSession.Frames > frames + 10);

                Assert.False(secondSession.Deleted);
                second.Cancel();
                secondTalk.Wait();
                // Only cancelling the second talk itself deletes its session.
                Assert.True(secondSession.Deleted);
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to 20 s. It then asserts the condition once more, so a timeout
        /// fails the test instead of letting it go on.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>What the Management Client saves once the audio manager is set up; undone at the end.</summary>
        private sealed class ProAudioSetup : IDisposable
        {
            private readonly ICommonAudioConfigurationService common = new CommonAudioConfigurationService();
            /// <summary>
            /// The mode in force before the test, put back on Dispose.
            /// </summary>
            private readonly AudioManagementMode previousMode;

            public ProAudioSetup(AudioManagerRig rig)
            {
                previousMode = common.AudioManagementMode;
                common.AudioManagementMode = AudioManagementMode.Pro;
                IAudioProConfigurationService audioPro = new AudioProConfigurationService();
                // Registers the rig's hardware with the object ids of all its speakers.
                audioPro.AddOrUpdateSite(new AudioProSite(AudioManagerRig.HardwareId, rig.Hardware.GetChildren().Select(s => s.FQID.ObjectId).ToList()));
                // The zone path "Test building", "Lobby" matches the siteName and the target's
                // niceName in the rig's site JSON.
                audioPro.Zones = new List<AudioProZone> { new AudioProZone("zone-1", new List<string> { "Test building", "Lobby" }, AudioManagerRig.HardwareId) };
                audioPro.AudioFiles = new List<AudioProAudioFile> { new AudioProAudioFile("2", "Evacuation", AudioManagerRig.HardwareId) };
                // The singleton reads the configuration on Refresh, so it must come after the
                // saves above.
                AudioTargetClientManager.Refresh();
            }

            public void Dispose()
            {
                // The client gives its reservation back through the driver while the rig still runs.
                AudioTargetClientManager.Close();
                // Runs after Close, so the client has finished with Pro mode before the previous
                // mode returns.
                common.AudioManagementMode = previousMode;
            }
        }
    }
}
