/*
 * Tests the on-screen controls feature service against the cameras of a site. CameraDevice builds
 * a Device as the camera tree would give it, and Features asks a new FeatureService for the
 * features installed on one or more devices. The tests enable, disable and test-run features, then
 * check the calls each camera recorded in Apis.Performed. They also read the features again,
 * because a returned state object does not show what the camera now reports. Run and Features
 * block on each task for at most Timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CameraAssistantExtension.OperatorControls.Services;
using CameraAssistantExtension.OperatorControls.Services.Library;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Data;
using Telvonex.Stubs.Camera;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class OperatorControlsTests
    {
        /// <summary>
        /// Wait returns false after this time, and the asserts then fail the test instead of
        /// letting it hang.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>A camera of the site as the camera tree gives it: its FQID in UserData.</summary>
        private static Device CameraDevice(DeviceAssistantSite site, Guid cameraId, string name)
        {
            // Only the name, the id string and the last argument vary between calls; the last puts
            // the camera's FQID on the device, and the service finds the camera through it.
            return new Device(name, cameraId.ToString(), DeviceType.Camera, "127.0.0.1", "127.0.0.1", "TELVONEX P1455", string.Empty, string.Empty,
                "root", string.Empty, 80, 443, null, new List<FolderData>(), null, site.CameraFqid(cameraId));
        }

        private static List<MultiDeviceFeatureState> Features(params Device[] devices)
        {
            // Each call asks again, so after an enable or disable the status comes from the camera
            // and not from an earlier state object.
            var task = new FeatureService().GetInstalledFeaturesAsync(devices.ToList(), CancellationToken.None);
            Assert.True(task.Wait(Timeout), "timed out");
            return task.Result;
        }

        /// <summary>
        /// Generic form of the same wait for the service's other tasks; it returns the task's
        /// result once the task finishes in time.
        /// </summary>
        private static T Run<T>(System.Threading.Tasks.Task<T> task)
        {
            Assert.True(task.Wait(Timeout), "timed out");
            return task.Result;
        }

        [Fact]
        public void AFeatureIsEnabledOnACamera()
        {
            using (var site = new DeviceAssistantSite())
            {
                var lobby = CameraDevice(site, DeviceAssistantSite.LobbyCameraId, "Lobby camera");
                // Single throws if the camera does not list "wiper" or lists it twice.
                var wiper = Features(lobby).Single(f => f.Feature.Name == "wiper");
                Assert.Equal(OscFeatureStatus.Disabled, wiper.Status);

                // The returned state carries the new status; the test later passes this object,
                // not the old one, to disable.
                var enabled = Run(new FeatureService().EnableFeatureAsync(wiper));

                Assert.Equal(OscFeatureStatus.Enabled, enabled.Status);
                // The camera logs each API call it performs, so the enable can be checked on the
                // camera itself.
                Assert.Contains("osc enabled wiper", site.Camera(DeviceAssistantSite.LobbyId).Apis.Performed);
                Assert.Equal(OscFeatureStatus.Enabled, Features(lobby).Single(f => f.Feature.Name == "wiper").Status);

                Run(new FeatureService().DisableFeatureAsync(enabled));
                // Disabling is checked on a fresh read, not on the object Disable returns.
                Assert.Equal(OscFeatureStatus.Disabled, Features(lobby).Single(f => f.Feature.Name == "wiper").Status);
            }
        }

        [Fact]
        public void TheCameraTreeGivesTheSiteGroupsAndTheirCamerasListTheirFeatures()
        {
            using (var site = new DeviceAssistantSite())
            {
                // As the camera tree loads: the groups one level deep, then the picked group whole.
                var finder = new DeviceTreeFinder(Kind.Camera, true);
                // A depth of 1 loads only the first level, which holds the single root folder
                // "Cameras".
                var cameras = Run(finder.FindAllAsync(1, CancellationToken.None)).Single();
                Assert.Equal("Cameras", cameras.Name);
                // int.MaxValue loads the whole subtree below the picked folder, including nested
                // folders.
                Assert.True(finder.LoadFolderAsync(cameras, int.MaxValue).Wait(Timeout), "timed out");

                // Dock sits in the nested "Outdoor" folder, while the root folder lists Lobby
                // alone.
                Assert.Equal("Dock camera", cameras.FolderList.Single(f => f.Name == "Outdoor").DeviceList.Single().Name);
                var lobby = cameras.DeviceList.Single();
                Assert.Equal("Lobby camera", lobby.Name);
                // A device taken from the tree works with the feature service just like one built
                // by CameraDevice.
                Assert.Equal(OscFeatureStatus.Disabled, Features(lobby).Single(f => f.Feature.Name == "wiper").Status);
            }
        }

        [Fact]
        public void ALibraryFeatureIsAddedToACameraTestRunAndRemoved()
        {
            using (var site = new DeviceAssistantSite())
            {
                var library = new FeatureLibraryService();
                // Every later lookup uses the Name of the feature the library returns, not the
                // NiceName given here.
                var saved = library.SaveFeature(new LibraryFeature(new Feature
                {
                    NiceName = "Light on", Info = "turns the light on", RequestType = RequestType.GET, RequestURL = "telvonex-cgi/io/virtualinput.cgi?action=3:/"
                }) { Editable = true, Visible = true });
                // The finally removes the feature from the library even when an assertion in the
                // try fails.
                try
                {
                    Assert.Contains(library.GetFeatureLibrary(), f => f.Feature.Name == saved.Feature.Name);
                    var lobby = CameraDevice(site, DeviceAssistantSite.LobbyCameraId, "Lobby camera");
                    var camera = site.Camera(DeviceAssistantSite.LobbyId);

                    // The test run sends the feature's request to the camera.
                    var result = Run(new FeatureService().TryExecuteFeatureOnDeviceAsync(saved.Feature,
                        new OscDeviceDriver(new DriverCommandSender(site.CameraFqid(DeviceAssistantSite.LobbyCameraId)))));
                    // The result's Message becomes the failure text if the run did not succeed.
                    Assert.True(result.Success, result.Message);
                    Assert.Contains("virtualinput 3 activate", camera.Apis.Performed);

                    // Listed for the camera from the library, not yet on it; enabling adds it.
                    var light = Features(lobby).Single(f => f.Feature.Name == saved.Feature.Name);
                    // The feature is listed because it is in the library, and it is disabled
                    // because the camera does not have it yet.
                    Assert.True(light.InLibrary);
                    Assert.Equal(OscFeatureStatus.Disabled, light.Status);
                    Run(new FeatureService().EnableFeatureAsync(light));
                    // Enabling a library feature adds it to the camera, which the camera logs as
                    // an add rather than as an enable.
                    Assert.Contains("osc add Optimizer", camera.Apis.Performed);
                    Assert.Equal(OscFeatureStatus.Enabled, Features(lobby).Single(f => f.Feature.Name == saved.Feature.Name).Status);

                    // Disabling takes it off the camera again.
                    Run(new FeatureService().DisableFeatureAsync(Features(lobby).Single(f => f.Feature.Name == saved.Feature.Name)));
                    // Disabling a library feature removes it from the camera again.
                    Assert.Contains("osc remove Optimizer", camera.Apis.Performed);
                    Assert.Equal(OscFeatureStatus.Disabled, Features(lobby).Single(f => f.Feature.Name == saved.Feature.Name).Status);
                }
                finally
                {
                    library.DeleteFeature(saved);
                }
                // Checked after the finally, so it confirms the delete there.
                Assert.DoesNotContain(library.GetFeatureLibrary(), f => f.Feature.Name == saved.Feature.Name);
            }
        }

        [Fact]
        public void ACameraWithoutOnScreenControlsIsReportedAndItsFeaturesNotShared()
        {
            using (var site = new DeviceAssistantSite())
            {
                var lobby = CameraDevice(site, DeviceAssistantSite.LobbyCameraId, "Lobby camera");
                var dock = CameraDevice(site, DeviceAssistantSite.DockCameraId, "Dock camera");

                // For two devices the list holds only features both cameras have.
                var features = Features(lobby, dock);

                // The wiper is Lobby's alone, so it is not a feature of both cameras.
                Assert.DoesNotContain(features, f => f.Feature.Name == "wiper");
                // Dock alone has no on-screen controls, so its own list is empty.
                Assert.Empty(Features(dock));
            }
        }

        [Fact]
        public void AFeatureEnabledOnOneOfTwoCamerasIsShownMixedAndEnablingTurnsItOnWhereItWasOff()
        {
            using (var site = new DeviceAssistantSite())
            {
                // Dock is started again with Lobby's on-screen controls, its wiper enabled.
                var dockJson = (JObject)site.Site.JsonOf(DeviceAssistantSite.DockId).DeepClone();
                // Dock's camera section is replaced with a copy of Lobby's on-screen controls, so
                // both cameras now have the same feature.
                dockJson["camera"] = new JObject { ["onScreenControls"] = site.Site.JsonOf(DeviceAssistantSite.LobbyId)["camera"]["onScreenControls"].DeepClone() };
                // The first feature group of the copy is set to enabled, so Dock starts with the
                // feature on while Lobby's is still off.
                dockJson["camera"]["onScreenControls"]["en-us"]["featureGroups"][0]["status"] = "enabled";
                // The running Dock camera is disposed so that a new one can start for the same
                // hardware with the edited JSON.
                site.Camera(DeviceAssistantSite.DockId).Dispose();
                // The restarted camera lives until the end of this using.
                using (CameraServer.Start(site.Site.Find(DeviceAssistantSite.DockId, Kind.Hardware), dockJson))
                {
                    var lobby = CameraDevice(site, DeviceAssistantSite.LobbyCameraId, "Lobby camera");
                    var dock = CameraDevice(site, DeviceAssistantSite.DockCameraId, "Dock camera");

                    var wiper = Features(lobby, dock).Single(f => f.Feature.Name == "wiper");

                    // When the cameras disagree (on for Dock, off for Lobby), the combined status
                    // is Undetermined.
                    Assert.Equal(OscFeatureStatus.Undetermined, wiper.Status);
                    // Enabling the mixed feature reports Enabled, and the next line shows that the
                    // call reached Lobby, where it was off.
                    Assert.Equal(OscFeatureStatus.Enabled, Run(new FeatureService().EnableFeatureAsync(wiper)).Status);
                    Assert.Contains("osc enabled wiper", site.Camera(DeviceAssistantSite.LobbyId).Apis.Performed);
                }
            }
        }

        [Fact]
        public void AFeatureTestRunThatTheCameraRefusesFails()
        {
            using (var site = new DeviceAssistantSite())
            {
                // The request names a path the camera does not serve.
                var feature = new Feature { NiceName = "Nothing", Info = "calls a path the camera lacks", RequestType = RequestType.GET, RequestURL = "telvonex-cgi/nothing.cgi?x=1" };

                var result = Run(new FeatureService().TryExecuteFeatureOnDeviceAsync(feature,
                    new OscDeviceDriver(new DriverCommandSender(site.CameraFqid(DeviceAssistantSite.LobbyCameraId)))));

                // The refusal comes back as an unsuccessful result rather than as an exception
                // from the task.
                Assert.False(result.Success);
            }
        }
    }
}
