/*
 * Runs the event-server plug-in inside a test event server against device servers for the shared
 * site. EventServerFixture is built once for the test class. It loads the site, starts the camera
 * and speaker servers, switches the audio management mode to Legacy, saves an audio group holding
 * the speaker, and saves four action presets. It then loads the plug-in into a recording server
 * and an event server and lists the actions. Tests run actions through Execute, which captures the
 * trace output, and check the log text and the calls each device server records. Dispose closes
 * the hosts, plug-ins and servers, restores the previous audio mode and closes the audio target
 * client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Telvonex.ApplicationTracking;
using Telvonex.EventServer;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.Hello;
using Telvonex.Stubs.Camera;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;
using Xunit;

namespace Telvonex.Tests.EventServer
{
    /// <summary>
    /// The host's Event Server part with WelvaTec.dll loaded, the site's camera and speaker stand-ins running and
    /// three presets saved in the library before the event server starts.
    /// </summary>
    public sealed class EventServerFixture : IDisposable
    {
        /// <summary>
        /// Preset names, also used as items in the tests' InlineData.
        /// </summary>
        public const string OscPreset = "Text on at the gate";
        public const string SirenPreset = "Intruder alarm";
        public const string ClipPreset = "Evacuation";
        public const string ClipTargetPreset = "Chime in the group";

        private readonly LoadedPlugins plugins;
        private readonly RecordingServer recorder;
        private readonly AudioManagementMode previousAudioMode;

        public EventServerFixture()
        {
            EventServerSite.Load();
            Servers = CameraServer.StartAll(SiteFile.Current, new[] { EventServerSite.CameraHardware, EventServerSite.SpeakerHardware });

            var camera = Configuration.Instance.GetItem(EventServerSite.CameraId, Kind.Camera).FQID;
            var speaker = Configuration.Instance.GetItem(EventServerSite.SpeakerId, Kind.Speaker).FQID;
            // The audio presets are made in the legacy audio management mode, with the speaker in one audio group.
            var audioSettings = (ICommonAudioConfigurationService)new CommonAudioConfigurationService();
            previousAudioMode = audioSettings.AudioManagementMode;
            audioSettings.AudioManagementMode = AudioManagementMode.Legacy;
            // A new random object id on every run, so each fixture saves its own group and does
            // not reuse one.
            var groupId = new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Speaker);
            var audioGroups = new AudioConfigurationService();
            var audioConfiguration = audioGroups.Load();
            // The map is keyed by the group's object id, which the ClipTargetPreset below uses as
            // its AudioTargetId.
            audioConfiguration.FolderToAudioGroupMap[groupId.ObjectId] = new AudioGroup { Id = groupId, Name = "Speaker group", SpeakerList = { speaker } };
            audioGroups.Save(audioConfiguration);

            var library = new ActionPresetLibraryService();
            // "textOn" is the feature in the camera's onScreenControls JSON, and "Intruder" is its
            // siren profile.
            library.SaveActionPreset(new ActionPreset { Name = OscPreset, ActionType = ActionType.OnScreenControl, Parameter = new OscParameter { FeatureName = "textOn", Cameras = { camera } } });
            library.SaveActionPreset(new ActionPreset { Name = SirenPreset, ActionType = ActionType.StrobeSiren, Parameter = new SirenParameter { ProfileName = "Intruder", Method = SirenMethod.Start, Sirens = { camera } } });
            // The clip names match the speaker's media clip names in the site JSON.
            library.SaveActionPreset(new ActionPreset { Name = ClipPreset, ActionType = ActionType.PlayAudioClip, Parameter = new PlayAudioClipParameter { ClipName = "Evacuate", Speakers = { speaker }, AudioManagementMode = AudioManagementMode.Legacy } });
            library.SaveActionPreset(new ActionPreset { Name = ClipTargetPreset, ActionType = ActionType.PlayAudioClip, Parameter = new PlayAudioClipParameter { ClipName = "Chime", AudioTargetId = groupId.ObjectId.ToString(), AudioManagementMode = AudioManagementMode.Legacy } });

            // The presets are saved before the plug-in is loaded and initialised.
            plugins = PluginLoader.Load(new[] { typeof(WelvaTecDefinition).Assembly.Location });
            plugins.Init();
            // Single throws unless exactly one loaded definition has this type.
            Definition = plugins.Initialized.OfType<WelvaTecDefinition>().Single();
            recorder = new RecordingServer(plugins);
            recorder.Start(false);
            Host = new Stubs.VmsHost.EventServer(plugins);
            Host.Start(new Options { Event = true });
            // Listed once here, so later tests see the actions as they were at start.
            Actions = Host.ListActions();
        }

        public List<CameraServer> Servers { get; }

        public WelvaTecDefinition Definition { get; }

        public Stubs.VmsHost.EventServer Host { get; }

        public List<(ActionManager Manager, ActionDefinition Definition)> Actions { get; }

        public CameraServer Camera => Servers.Single(s => s.Name == EventServerSite.CameraHardware);

        public CameraServer Speaker => Servers.Single(s => s.Name == EventServerSite.SpeakerHardware);

        /// <summary>
        /// Display names carry the same fixed prefix, so callers pass only the part after it.
        /// </summary>
        public (ActionManager Manager, ActionDefinition Definition) Action(string name) => Actions.Single(a => a.Definition.Name == "Telvonex: " + name);

        /// <summary>Runs the rule action on the named items as the event server does and returns what it logged.</summary>
        public string Execute(string action, params string[] items)
        {
            // The capture is registered only around the execution, and its text is read before it
            // is disposed.
            using (var log = new TraceCapture())
            {
                var (manager, definition) = Action(action);
                Host.Execute(manager, definition, items);
                return log.Text;
            }
        }

        public void Dispose()
        {
            Host.Close();
            recorder.Close();
            plugins.Close();
            Servers.ForEach(s => s.Dispose());
            ((ICommonAudioConfigurationService)new CommonAudioConfigurationService()).AudioManagementMode = previousAudioMode;
            AudioTargetClientManager.Close();
        }
    }

    /// <summary>What the plug-in writes to the VMS log (the host writes it to the trace) while it lives.</summary>
    internal sealed class TraceCapture : TraceListener
    {
        /// <summary>
        /// A concurrent queue, so writes from any thread can be added while Text is being read.
        /// </summary>
        private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

        public TraceCapture()
        {
            // Trace.Listeners is process-wide, so while alive this instance captures every trace
            // write, not just the plug-in's.
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// Each Write and WriteLine call is one entry, so a message written in several Write calls
        /// shows up on several lines.
        /// </summary>
        public string Text => string.Join("\n", lines);

        public override void Write(string message) => lines.Enqueue(message);

        public override void WriteLine(string message) => lines.Enqueue(message);

        protected override void Dispose(bool disposing)
        {
            // Removed before the base dispose, so no more writes arrive once disposal starts.
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }

    [Collection("VideoOS site")]
    public class EventServerTests : IClassFixture<EventServerFixture>
    {
        private readonly EventServerFixture fixture;

        public EventServerTests(EventServerFixture fixture)
        {
            this.fixture = fixture;
            // Classes in one xUnit collection run one after another, and the driver rigs load
            // their own site files, so each test makes this site current again.
            EventServerSite.Load();
        }

        /// <summary>
        /// item2 is only used by Radar, whose "Turn on" item picks the toggle. performed is the
        /// call string a device server records.
        /// </summary>
        [Theory]
        [InlineData("On-screen control", EventServerFixture.OscPreset, null, null)]
        [InlineData("Strobe and siren", EventServerFixture.SirenPreset, null, "siren start Intruder")]
        [InlineData("Audio clip", EventServerFixture.ClipPreset, null, "mediaclip play 1 Evacuate")]
        [InlineData("Audio clip", EventServerFixture.ClipTargetPreset, null, "mediaclip play 0 Chime")]
        [InlineData("Radar", "Action camera", "Turn on", "radar enabled=true")]
        [InlineData("NDS call", "Action camera", null, "virtualinput 1 activate for 1000 ms")]
        [InlineData("CamDry", "Action camera", null, "clearview start 0")]
        [InlineData("Autofocus", "Action camera", null, "ptz autofocus=on")]
        public void RuleActionReachesTheDevice(string action, string item, string item2, string performed)
        {
            // Null items are dropped, so most cases pass a single item.
            var log = fixture.Execute(action, new[] { item, item2 }.Where(i => i != null).ToArray());

            Assert.Contains("Successfully executed action: Telvonex: " + action, log);
            if (action == "On-screen control")
            {
                // The feature is the camera's own request: it switches the text overlay on.
                Assert.Equal("root.Image.I0.Text.TextEnabled=yes", fixture.Camera.State.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = "Image.I0.Text.TextEnabled" }).Trim());
            }
            else
            {
                // The expected call may be recorded by either device server, the camera or the
                // speaker.
                Assert.Contains(performed, fixture.Camera.Apis.Performed.Concat(fixture.Speaker.Apis.Performed));
            }
        }

        [Fact]
        public void ActionsAreListedAndPresetsBecomeItemsOfTheirActionType()
        {
            // Each action definition in the repository must be listed exactly once; the sorted id
            // sequences are compared.
            Assert.Equal(ActionTypeDefinitionRepository.List.Select(d => d.Id).OrderBy(i => i), fixture.Actions.Select(a => a.Definition.Id).OrderBy(i => i));

            var oscKind = ActionTypeDefinitionRepository.GetDefinition(ActionType.OnScreenControl).CustomActionElement.Kind;
            var node = fixture.Definition.ItemNodes.Single(n => n.ItemKind == oscKind);
            // Polls, through WaitFor below, until the OSC preset shows up in the item list or
            // about 5 s pass.
            var names = WaitFor(() => node.ItemManager.GetItems().Select(i => i.Name).ToList(), n => n.Contains(EventServerFixture.OscPreset));

            Assert.Contains(EventServerFixture.OscPreset, names);
            // The siren preset belongs to another action type, so it must not appear among the OSC
            // items.
            Assert.DoesNotContain(EventServerFixture.SirenPreset, names);
            var toggle = fixture.Definition.ItemNodes.Single(n => n.ItemKind == ToggleActionElement.ToggleKind);
            // The toggle kind always offers these two items, in this order.
            Assert.Equal(new[] { "Turn on", "Turn off" }, toggle.ItemManager.GetItems().Select(i => i.Name));
        }

        [Fact]
        public void SystemManagerAnswersHelloWithTheEventServerModule()
        {
            // The module's version is the installation's (registry); a run without one gets it set here.
            CameraAssistant.EventPluginVersionTests.WithInstalledVersion(() =>
            {
                var hello = new HelloMessageServiceV2();
                var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                MessageCommunicationManager.Start(serverId);
                var communication = MessageCommunicationManager.Get(serverId);
                var answers = new BlockingCollection<HelloMessageData>();
                // Every response with the hello response id is parsed and queued; the filter
                // returns null for each message.
                var filter = communication.RegisterCommunicationFilter((message, destination, source) =>
                {
                    answers.Add(hello.ParseMessage(message));
                    return null;
                }, new CommunicationIdFilter(hello.ResponseMessageId));
                try
                {
                    // The plug-in starts its system manager 10 seconds after Init.
                    HelloMessageData answer = null;
                    // Resends the request each round until an answer arrives or 30 s pass; TryTake
                    // waits up to 1 s for an answer.
                    var until = DateTime.UtcNow.AddSeconds(30);
                    while (answer == null && DateTime.UtcNow < until)
                    {
                        communication.TransmitMessage(hello.CreateRequest(ModuleType.OptimizerClientPlugins, new Version(1, 0)), null, null, MessageCommunicationManager.EndPointFQID);
                        answers.TryTake(out answer, 1000);
                    }

                    Assert.NotNull(answer);
                    Assert.Equal(ModuleType.EventServer, answer.KnownModuleType);
                    Assert.NotNull(answer.ModuleVersion);
                }
                finally
                {
                    // Unregistered in finally, so a failed assert leaves no filter behind.
                    communication.UnRegisterCommunicationFilter(filter);
                }
            });
        }

        [Fact]
        public void OfflineDeviceFailsTheActionWithoutStoppingIt()
        {
            // The unreachable camera makes the action fail on that device; the log reports it per
            // device, as 1 of 1 here.
            var log = fixture.Execute("NDS call", "Offline camera");

            Assert.Contains("Could not start action on Offline camera", log);
            Assert.Contains("Execution of action: Telvonex: NDS call failed on 1 of 1 devices", log);
        }

        [Fact]
        public void UnknownPresetRunsNothing()
        {
            var (manager, definition) = fixture.Action("On-screen control");
            // A random object id of the action's item kind, so no saved preset can match it.
            var unknown = new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, definition.ActionItemKind.Kind);
            var performed = fixture.Camera.Apis.Performed.Count;
            // Tracking is switched on for the call and restored in finally whatever happens.
            var tracking = TrackerFactory.Enabled;
            TrackerFactory.Enabled = true;
            try
            {
                using (var log = new TraceCapture())
                {
                    manager.ExecuteAction(definition.Id, new Collection<FQID> { unknown }, null);

                    Assert.Contains("Custom action not found", log.Text);
                }
            }
            finally
            {
                TrackerFactory.Enabled = tracking;
            }
            // The camera's count of performed calls must be unchanged: nothing ran.
            Assert.Equal(performed, fixture.Camera.Apis.Performed.Count);
        }

        /// <summary>
        /// Tries up to 51 times, 100 ms apart, about 5 s in all. It returns the last value even if
        /// done never held, so callers still assert on the result.
        /// </summary>
        private static T WaitFor<T>(Func<T> get, Func<T, bool> done)
        {
            var value = get();
            for (int i = 0; i < 50 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = get();
            }
            return value;
        }
    }
}
