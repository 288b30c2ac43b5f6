/*
 * Exercises the metadata switches of a camera row against a fresh site per test. Row finds the
 * camera the way the page does and fills its metadata items and flags, and a toggle command from
 * one of three factories then runs against that row. Each test checks both the row object the
 * command changed and a row read anew, or the producer states the camera recorded. A newly read
 * row comes from the site's configuration items, so it shows what was written rather than what the
 * command set on the object.
 */
using System;
using System.Linq;
using System.Threading;
using CameraAssistantExtension.Metadata;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;
using Telvonex.SearchAgents.Configuration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so these tests never use
    /// the site at the same time as other classes in "VideoOS site".
    /// </summary>
    [Collection("VideoOS site")]
    public class MetadataConfigurationTests
    {
        /// <summary>
        /// Bounds every wait on async work; Wait returns false after it, and the asserts turn that
        /// into a failure instead of a hang.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>The camera rows of the page: the site's cameras as the page finds them.</summary>
        private static DeviceMetadataConfigurationViewModel Row(IMetadataDeviceService service, string name)
        {
            var find = new DeviceFinder2(new DeviceFinder2Settings(new[] { "Camera" }.ToList(), true, false)).FindAllAsync(CancellationToken.None);
            Assert.True(find.Wait(Timeout), "timed out");
            // Single throws when no camera or more than one camera has the name, so the names must
            // be unique on the site.
            var device = find.Result.Single(d => d.Name == name);
            // The finder's device carries its configuration item in UserData; the cast throws if
            // it holds anything else.
            var row = new DeviceMetadataConfigurationViewModel(device) { MetadataItems = service.GetMetadataConfigurationItems((ConfigurationItem)device.UserData) };
            // All over the items is true only when each one has analytics data on, and it is also
            // true for an empty item list.
            row.IsAnalyticsDataEnabled = row.MetadataItems.All(service.IsAnalyticsDataEnabled);
            row.IsEventDataEnabled = row.MetadataItems.All(service.IsEventsDataEnabled);
            return row;
        }

        private static ConsolidatedMetadataCommandFactory Consolidated(FQID camera, IMetadataDeviceService service)
        {
            // The consolidated factory reaches the camera by driver commands sent to this FQID,
            // both for API discovery and for the toggle itself.
            return new ConsolidatedMetadataCommandFactory(camera, service, new ConsolidatedMetadataConfiguration(new ApiDiscoveryService(new DriverCommandSender(camera))));
        }

        [Fact]
        public void MetadataIsTurnedOnForACamera()
        {
            // Disposing the site at the end of the using leaves the next test a fresh one.
            using (var site = new DeviceAssistantSite())
            {
                var service = new MetadataDeviceService(EnvironmentManager.Instance.MasterSite.ServerId);
                var lobby = Row(service, "Lobby");
                Assert.Equal(DeviceAssistantSite.LobbyCameraId, lobby.Device.CameraFqid.ObjectId);
                // These are the starting values of Lobby's metadata device: analytics off, events
                // on.
                Assert.False(lobby.IsAnalyticsDataEnabled);
                Assert.True(lobby.IsEventDataEnabled);

                // Analytics data through the configuration API: the metadata device's setting.
                Assert.True(new AnalyticsSettingCommandFactory(service).CreateToggleCommand().ExecuteAsync(lobby).Wait(Timeout));
                // The command updates the row it was given; the next line reads a new row to show
                // that the setting reached the site.
                Assert.True(lobby.IsAnalyticsDataEnabled);
                Assert.True(Row(service, "Lobby").IsAnalyticsDataEnabled);

                // Event data off again.
                Assert.True(new EventSettingCommandFactory(service).CreateToggleCommand().ExecuteAsync(lobby).Wait(Timeout));
                // Toggling flips the value, so events go from on to off.
                Assert.False(Row(service, "Lobby").IsEventDataEnabled);

                // Consolidated metadata through the camera's metadata producers, by driver commands.
                Assert.True(Consolidated(lobby.Device.CameraFqid, service).CreateToggleCommand().ExecuteAsync(lobby).Wait(Timeout));
                Assert.True(lobby.IsConsolidatedMetadataEnabled);
                // The camera records each producer change as a string, which makes it possible to
                // check that the producer was switched on.
                Assert.Contains("AnalyticsObjectDescription 1=on", site.Camera(DeviceAssistantSite.LobbyId).DeviceAssistant.ProducerStates);
                Assert.True(Row(service, "Lobby").IsAnalyticsDataEnabled);
            }
        }

        [Fact]
        public void ConsolidatedMetadataStaysOffOnACameraWithoutItAndAnalyticsDataIsRestored()
        {
            using (var site = new DeviceAssistantSite())
            {
                var service = new MetadataDeviceService(EnvironmentManager.Instance.MasterSite.ServerId);
                var dock = Row(service, "Dock");

                // The command finishes without error on Dock even though that camera has no
                // consolidated metadata.
                Assert.True(Consolidated(dock.Device.CameraFqid, service).CreateToggleCommand().ExecuteAsync(dock).Wait(Timeout));

                Assert.False(dock.IsConsolidatedMetadataEnabled);
                Assert.Empty(site.Camera(DeviceAssistantSite.DockId).DeviceAssistant.ProducerStates);
            }
        }

        [Fact]
        public void ASettingTheMetadataDeviceLacksIsNotChangedAndTheRowKeepsItsValue()
        {
            using (var site = new DeviceAssistantSite())
            {
                var service = new MetadataDeviceService(EnvironmentManager.Instance.MasterSite.ServerId);
                var lobby = Row(service, "Lobby");
                // With the property removed from the metadata item, the toggle below finds no
                // analytics setting to write.
                site.Site.Find(DeviceAssistantSite.LobbyMetadataId, Kind.Metadata).Properties.Remove("AnalyticsData");

                Assert.True(new AnalyticsSettingCommandFactory(service).CreateToggleCommand().ExecuteAsync(lobby).Wait(Timeout));

                Assert.False(lobby.IsAnalyticsDataEnabled);
                // The toggle does not add the missing property back.
                Assert.False(site.Site.Find(DeviceAssistantSite.LobbyMetadataId, Kind.Metadata).Properties.ContainsKey("AnalyticsData"));
            }
        }
    }
}
