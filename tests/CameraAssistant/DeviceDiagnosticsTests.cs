/*
 * Tests one collection pass over the application states of the site's cameras. Each test first
 * saves an empty diagnostics state, then runs a pass over every device found from the root. The
 * results are read through a new service, which shows they come from the stored state and not from
 * the service that collected them.
 */
using System;
using System.Linq;
using System.Threading;
using CameraAssistantExtension.DeviceDiagnostics;
using CameraAssistantExtension.DeviceDiagnostics.Private;
using Telvonex.OptimizerCommon.Util;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class DeviceDiagnosticsTests
    {
        private static DeviceDataCollectionService Collect()
        {
            var service = new DeviceDataCollectionService();
            // Blocks until the pass has gone over every device found from "/".
            service.StartAsync(new DeviceFinder(false, false).FindAll("/", true), CancellationToken.None).Wait();
            return service;
        }

        [Fact]
        public void ADeviceIsReadOnceAndSkippedWithinItsInterval()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId))
            {
                // Saving an empty state first means no device counts as recently read because of
                // an earlier test.
                new DeviceDiagnosticsStateService().Save(new DeviceDiagnosticsState());

                Collect();

                // The state is kept in the store: a new service finds it.
                var state = new DeviceDataCollectionService().GetAcapInstallStates().Single();
                Assert.Equal("ACCC8E000101", state.DeviceSerialNumber);
                Assert.Equal("11.8.64", state.Firmware);
                Assert.Equal("aarch64", state.Architecture);
                Assert.Equal("7A101", state.HardwareId);
                Assert.Equal(new[] { "415 2.4.1", "417 1.3.0" }, state.AcapVersionList.Select(v => v.Id + " " + v.Version).OrderBy(v => v));

                // Within the interval the device is not read again.
                site.Camera(CameraAssistantSite.EntranceId).State.ControlApplication(new System.Collections.Generic.Dictionary<string, string> { ["action"] = "remove", ["package"] = "objectanalytics" });
                Collect();

                // The second pass skipped the device within its interval, so the stored list still
                // has the two applications read first.
                Assert.Equal(2, new DeviceDataCollectionService().GetAcapInstallStates().Single().AcapVersionList.Count);
            }
        }

        [Fact]
        public void ADeviceThatIsOfflineOrRefusesGetsNoApplicationState()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.GateId))
            {
                new DeviceDiagnosticsStateService().Save(new DeviceDiagnosticsState());
                // A wrong password on the hardware item makes the camera refuse the read, and no
                // state at all is stored for it.
                site.HardwareItem(CameraAssistantSite.GateId).Properties["Password"] = "not the camera's";

                var service = Collect();

                Assert.Empty(service.GetAcapInstallStates());
            }
        }
    }
}
