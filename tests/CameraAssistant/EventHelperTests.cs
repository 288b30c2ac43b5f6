/*
 * Writes a site description and an event log into a new temporary folder, loads the site, and
 * checks how the Events node's view model groups the two cameras' event topics and how subscribing
 * changes them. xUnit creates a new instance for each test, so the constructor and Dispose bracket
 * every test. Both close DeviceStateService, so device state does not carry from one test into the
 * next. Subscriptions are set with EventConfigurationService between two loads of the view model,
 * and the second load shows the change.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraAssistantExtension.EventHelper;
using CameraAssistantExtension.EventHelper.Services;
using CameraAssistantExtension.EventHelper.ViewModels;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util.DeviceState;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The device events of the Events node: a door camera offers a stateful virtual input topic
    /// (rising and falling event) and a stateless tampering topic, and the Event Server has
    /// recorded some of them.
    /// </summary>
    [Collection("VideoOS site")]
    public class EventHelperTests : IDisposable
    {
        /// <summary>
        /// An event name is the topic plus " Rising" or " Falling", while a stateless event is the
        /// topic alone; the tests match these texts exactly.
        /// </summary>
        private const string VirtualInput = "tns1:Device/tnsaxis:IO/VirtualInput";
        private const string Tampering = "tns1:VideoSource/tnsaxis:Tampering";
        /// <summary>
        /// These ids appear both as camera ids in site.json and as event sources in events.json, so
        /// the two files must agree.
        /// </summary>
        private static readonly Guid DoorCameraId = new Guid("e7e00000-0000-4000-8000-000000000111");
        private static readonly Guid LobbyCameraId = new Guid("e7e00000-0000-4000-8000-000000000211");

        public EventHelperTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "telvonex-event-helper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // One recorder holds two hardware items, each with a single camera on channel 0.
            // "events" lists what a camera offers and "eventsUsed" what is already in use. The
            // lobby uses only the Rising side of its pair; the door uses nothing.
            File.WriteAllText(Path.Combine(folder, "site.json"), @"{
  ""name"": ""Event helper test site"",
  ""managementServer"": {
    ""kind"": ""Server"", ""id"": ""e7e00000-0000-4000-8000-000000000001"", ""name"": ""Management"", ""host"": ""127.0.0.1"", ""port"": 18180,
    ""children"": [ {
      ""kind"": ""Server"", ""id"": ""e7e00000-0000-4000-8000-000000000002"", ""name"": ""Recorder"", ""type"": ""XPCORS"", ""host"": ""127.0.0.1"", ""port"": 18181,
      ""children"": [
        { ""kind"": ""Hardware"", ""id"": ""e7e00000-0000-4000-8000-000000000101"", ""name"": ""Door hardware"", ""properties"": { ""Address"": ""http://127.0.0.1:18199/"" },
          ""camera"": { ""events"": [ """ + VirtualInput + @" Rising"", """ + VirtualInput + @" Falling"", """ + Tampering + @""" ], ""eventsUsed"": [] },
          ""children"": [ { ""kind"": ""Camera"", ""id"": """ + DoorCameraId + @""", ""name"": ""Door camera"", ""properties"": { ""Channel"": ""0"" } } ] },
        { ""kind"": ""Hardware"", ""id"": ""e7e00000-0000-4000-8000-000000000201"", ""name"": ""Lobby hardware"", ""properties"": { ""Address"": ""http://127.0.0.1:18198/"" },
          ""camera"": { ""events"": [ """ + VirtualInput + @" Rising"", """ + VirtualInput + @" Falling"" ], ""eventsUsed"": [ """ + VirtualInput + @" Rising"" ] },
          ""children"": [ { ""kind"": ""Camera"", ""id"": """ + LobbyCameraId + @""", ""name"": ""Lobby camera"", ""properties"": { ""Channel"": ""0"" } } ] }
      ]
    } ]
  }
}");
            // Three events come from the door camera and one from the lobby. The door's last
            // virtual input event is the Falling one, which the first test expects as its last
            // seen event.
            File.WriteAllText(Path.Combine(folder, "events.json"), @"[
  { ""time"": ""2024-05-01T10:00:00Z"", ""source"": """ + DoorCameraId + @""", ""message"": """ + VirtualInput + @" Rising"" },
  { ""time"": ""2024-05-01T10:05:00Z"", ""source"": """ + DoorCameraId + @""", ""message"": """ + VirtualInput + @" Falling"" },
  { ""time"": ""2024-05-01T11:00:00Z"", ""source"": """ + DoorCameraId + @""", ""message"": """ + Tampering + @""" },
  { ""time"": ""2024-05-01T12:00:00Z"", ""source"": """ + LobbyCameraId + @""", ""message"": """ + VirtualInput + @" Rising"" }
]");
            SiteFile.Load(Path.Combine(folder, "site.json"));
            // Closing after the load means no device state opened for an earlier site carries into
            // this test.
            DeviceStateService.Close();
        }

        public void Dispose()
        {
            DeviceStateService.Close();
        }

        /// <summary>The node's view model, loaded without a synchronization context (a pool thread may keep a WinForms one).</summary>
        private static EventHelperUserControlViewModel LoadedViewModel()
        {
            // Task.Run moves the work to a pool thread.
            return Task.Run(() =>
            {
                // Without a context, the view model's awaits resume on pool threads, so blocking
                // on LoadTask cannot wait on a context that nothing pumps.
                SynchronizationContext.SetSynchronizationContext(null);
                var model = new EventHelperUserControlViewModel();
                model.LoadTask.Wait();
                return model;
            }).Result;
        }

        [Fact]
        public void AnEventTopicIsSubscribedOnADeviceAndItsLastSeenTimeRead()
        {
            DeviceEventViewModel door;
            using (var model = LoadedViewModel())
            {
                // One entry per topic: the Rising and Falling pair folds into one virtual input
                // entry, and tampering comes second.
                Assert.Equal(new[] { VirtualInput, Tampering }, model.EventTypes.Select(t => t.TopicName));
                door = model.EventTypes[0].DeviceEvents.Single(d => d.SubDeviceName == "Door camera");
                Assert.Equal(VirtualInput + " Rising", door.DeviceEvent1.DisplayName);
                Assert.Equal(VirtualInput + " Falling", door.DeviceEvent2.DisplayName);
                // Neither side of the door's pair is in use, so it starts inactive.
                Assert.False(door.IsActive);
            }

            // Both sides are subscribed so that the whole pair reports Active, not only one side.
            var service = new EventConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
            service.SetSubscriptionState(door.DeviceEvent1, true);
            service.SetSubscriptionState(door.DeviceEvent2, true);

            using (var model = LoadedViewModel())
            {
                var subscribed = model.EventTypes[0].DeviceEvents.Single(d => d.SubDeviceName == "Door camera");
                Assert.Equal(EventActiveStates.Active, subscribed.ActiveState);
                // The camera's configuration item is fetched fresh by a path built from its id.
                var doorCamera = new ConfigApiUtilityService().GetRefreshedConfigItem(new VideoOS.ConfigurationAPI.ConfigurationItem { Path = "Camera[" + DoorCameraId + "]" });

                var lastSeen = new EventFetchingService().GetLastTriggeredEvent(subscribed.TopicName, doorCamera);

                // The door's later tampering event is on another topic and the lobby event has
                // another source, so the last match is the Falling event.
                Assert.Equal(new DateTime(2024, 5, 1, 10, 5, 0, DateTimeKind.Utc), lastSeen.Timestamp);
                Assert.Equal(VirtualInput + " Falling", lastSeen.Message);
            }
        }

        [Fact]
        public void AnUnusedStatelessEventIsOfferedAndAPairWithOneSideUsedIsNot()
        {
            using (var model = LoadedViewModel())
            {
                var tampering = model.EventTypes.Single(t => t.TopicName == Tampering).DeviceEvents.Single();
                var lobby = model.EventTypes.Single(t => t.TopicName == VirtualInput).DeviceEvents.Single(d => d.SubDeviceName == "Lobby camera");

                // A stateless topic has no second event.
                Assert.Null(tampering.DeviceEvent2);
                Assert.False(tampering.IsActive);
                // With only its Rising side in use, the lobby pair reports SecondaryActive, and
                // IsActive is true for that state as well.
                Assert.Equal(EventActiveStates.SecondaryActive, lobby.ActiveState);
                Assert.True(lobby.IsActive);

                // The subscription is made while the first model is still open; a new load must
                // report it active.
                new EventConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId).SetSubscriptionState(tampering.DeviceEvent1, true);
            }

            using (var model = LoadedViewModel())
            {
                Assert.True(model.EventTypes.Single(t => t.TopicName == Tampering).DeviceEvents.Single().IsActive);
            }
        }
    }
}
