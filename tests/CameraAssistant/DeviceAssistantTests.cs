/*
 * Exercises the camera assistant's device browser and its application update handler against a
 * test site. The control tests build the detail control on the WinForms thread, show it in a form,
 * and pump messages until asynchronous loading has finished. The handler tests call
 * AcapUpdateHandler directly. Before any query, each update test fills the handler's store list
 * with UpdateAcapListAsync. The forgotten-version test shows that a choice made in one handler is
 * read back by a second handler on the same site folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.CameraAssistant;
using CameraAssistantExtension.DeviceBrowser;
using CameraAssistantExtension.DeviceBrowser.AcapStore;
using CameraAssistantExtension.DeviceBrowser.CameraAssistant;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so tests that share the site never
    /// overlap.
    /// </summary>
    [Collection("VideoOS site")]
    public class DeviceAssistantTests
    {
        /// <summary>
        /// One limit serves both message pumping and task waits, so a step that never finishes
        /// fails its assertion instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>Runs the window's messages until the condition holds.</summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            // The deadline is fixed once. The condition is checked before each pass, so a
            // condition that already holds returns at once without pumping.
            var until = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < until)
            {
                // DoEvents processes queued window messages, which is where continuations awaited
                // on the WinForms thread resume. Without it the condition could never change while
                // this thread sleeps.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is evaluated once more so that one turning true on the last pass still
            // counts; false here means the limit ran out.
            return condition();
        }

        private static T Await<T>(Task<T> task)
        {
            // Wait returns false on timeout, which fails the assertion. A faulted task makes Wait
            // throw an AggregateException instead.
            Assert.True(task.Wait(Timeout), "timed out");
            return task.Result;
        }

        /// <summary>
        /// Hardware id 7A101 matches the installed states used below. The firmware can be lowered,
        /// as in Lobby("10.9.0"), to test firmware limits.
        /// </summary>
        private static HardwareInfo Lobby(string firmware = "11.8.64") => new HardwareInfo("7A101", new Version(firmware));

        [Fact]
        public void TheDeviceListLoadsTheSitesCamerasAndTheApplicationsOfTheSelectedOne()
        {
            // The control awaits on the WinForms thread.
            WinFormsThread.Run(() =>
            {
                // The site and the form are disposed when the block ends, also after a failed
                // assertion.
                using (var site = new DeviceAssistantSite())
                using (var form = new Form())
                {
                    var manager = new CameraAssistantItemManager();
                    var control = manager.GenerateDetailUserControl();
                    form.Controls.Add(control);
                    // The browser sits inside the generated control's first child; Single fails
                    // the test unless there is exactly one.
                    var browser = form.Controls[0].Controls.OfType<CameraAssistantDeviceBrowser>().Single();
                    // Applications first, so selecting a camera reads its application list.
                    browser.ShowView(CameraAssistantBrowserView.Applications);
                    form.Show();

                    // Waits for both the finished load and the automatic first selection. A device
                    // picked before that point would not stick, as the credentials test notes.
                    Assert.True(PumpUntil(() => browser.LoadingTask.IsCompleted && browser.SelectedDevice != null), "no device selected");
                    // Sorting makes the check independent of the order in which the site lists its
                    // cameras.
                    Assert.Equal(new[] { "Dock", "Lobby" }, browser.Devices.Select(d => d.Name).OrderBy(n => n));

                    browser.SelectDevice(browser.Devices.Single(d => d.Name == "Lobby"));
                    // The ?. and == true keep the poll false while the manager has no states yet
                    // (null), or only states without a hardware id or applications.
                    Assert.True(PumpUntil(() => manager.GetAcapInstallStates()?.Any(s => s.HardwareId != null && s.AcapVersionList.Any()) == true), "no application list");

                    // Only one state has applications; states with empty application lists, such
                    // as one for another device, are skipped.
                    var state = manager.GetAcapInstallStates().Single(s => s.AcapVersionList.Any());
                    Assert.Equal("ACCC8E000501", state.DeviceSerialNumber);
                    Assert.Equal("7A101", state.HardwareId);
                    Assert.Equal("11.8.64", state.Firmware);
                    Assert.Equal(new[] { "415 2.4.1", "417 1.3.0" }, state.AcapVersionList.Select(v => v.Id + " " + v.Version).OrderBy(v => v));

                    // The store has newer releases of both, so the camera is offered updates.
                    Assert.True(PumpUntil(() => browser.AcapUpdateHandler.IsUpdateAvailable(new AcapVersion(415, "2.4.1"), Lobby(), true)));

                    // The states outlive the control.
                    manager.ReleaseUserControl();
                    // The manager still returns the state after ReleaseUserControl, so the states
                    // are held by the manager, not by the control.
                    Assert.Equal("7A101", manager.GetAcapInstallStates().Single(s => s.AcapVersionList.Any()).HardwareId);
                }
            });
        }

        [Fact]
        public void AnUpdateIsFoundAndDownloadedWithItsHashChecked()
        {
            using (var site = new DeviceAssistantSite())
            {
                // The handler works in the site's folder, which the forgotten-version test relies
                // on.
                var handler = new AcapUpdateHandler(site.Folder);
                var installed = new AcapInstallState(new System.Collections.Generic.List<AcapVersion> { new AcapVersion(415, "2.4.1") }, "ACCC8E000501",
                    DateTime.Now, "aarch64", "11.8.64", "7A101");
                // The store list must be filled before GetAcapUpdate can find a release. The Wait
                // result is asserted, so a timeout fails here.
                Assert.True(handler.UpdateAcapListAsync(installed).Wait(Timeout));

                // Installed 2.4.1 of application 415 on firmware 11.8.64 is answered with the
                // store's 2.5.0 release.
                var release = handler.GetAcapUpdate(new AcapVersion(415, "2.4.1"), Lobby());
                Assert.Equal("2.5.0", release.AcapVersion.Version);
                Assert.Equal("Licence plate reader", release.AcapName);

                var binary = Await(handler.DownloadAcapBinaryAsync(release));
                // The downloaded bytes must equal the package file copied into the appstore folder
                // of the test output directory.
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appstore", "fflprapp_2_5_0.eap")), binary);
                Assert.Contains("2.5.0", Await(handler.DownloadAcapRelNotesAsync(release)));

                // A file that is not the one the store describes is refused.
                release.Hash = string.Concat(SHA256.Create().ComputeHash(new byte[] { 1 }).Select(b => b.ToString("x2")));
                // Wait without a limit rethrows the task's fault wrapped in an AggregateException;
                // the inner exception carries the message checked next.
                var refused = Assert.Throws<AggregateException>(() => handler.DownloadAcapBinaryAsync(release).Wait());
                Assert.Contains("integrity", refused.InnerException.Message);
            }
        }

        [Fact]
        public void AForgottenVersionIsHiddenAndRememberedByTheNextSession()
        {
            using (var site = new DeviceAssistantSite())
            {
                var handler = new AcapUpdateHandler(site.Folder);
                var installed = new AcapInstallState(new System.Collections.Generic.List<AcapVersion> { new AcapVersion(415, "2.4.1") }, "ACCC8E000501",
                    DateTime.Now, "aarch64", "11.8.64", "7A101");
                handler.UpdateAcapListAsync(installed).Wait(Timeout);
                var release = handler.GetAcapUpdate(new AcapVersion(415, "2.4.1"), Lobby());

                // Forgetting 2.5.0 hides it only when the third argument of IsUpdateAvailable is
                // true, as the next two assertions show.
                handler.AddForgottenVersion(release);

                Assert.False(handler.IsUpdateAvailable(new AcapVersion(415, "2.4.1"), Lobby(), true));
                Assert.True(handler.IsUpdateAvailable(new AcapVersion(415, "2.4.1"), Lobby(), false));

                // A new handler (the next session) reads the forgotten version back.
                var next = new AcapUpdateHandler(site.Folder);
                // A second handler on the same folder still hides the release once its store list
                // is filled again, so the forgotten version is kept in the folder and not only in
                // memory.
                next.UpdateAcapListAsync(installed).Wait(Timeout);
                Assert.False(next.IsUpdateAvailable(new AcapVersion(415, "2.4.1"), Lobby(), true));

                // Removing the forgotten version makes the update visible again, even with the
                // filter on.
                next.RemoveForgottenVersion(release);
                Assert.True(next.IsUpdateAvailable(new AcapVersion(415, "2.4.1"), Lobby(), true));
            }
        }

        [Fact]
        public void OnlyReleasesForTheFirmwareAndNewerThanTheInstalledVersionAreOffered()
        {
            using (var site = new DeviceAssistantSite())
            {
                var handler = new AcapUpdateHandler(site.Folder);
                var oldFirmware = new AcapInstallState(new System.Collections.Generic.List<AcapVersion>(), "ACCC8E000501", DateTime.Now, "aarch64", "10.9.0", "7A101");
                handler.UpdateAcapListAsync(oldFirmware).Wait(Timeout);

                // Object analytics 1.4.2 needs firmware 11.0 or later.
                Assert.Null(handler.GetAcapUpdate(new AcapVersion(417, "1.3.0"), Lobby("10.9.0")));
                // Application 415 has a release that firmware 10.9.0 may run, so installed 2.4.1
                // still gets an update.
                Assert.NotNull(handler.GetAcapUpdate(new AcapVersion(415, "2.4.1"), Lobby("10.9.0")));
                // The installed version is the store's, or newer.
                Assert.Null(handler.GetAcapUpdate(new AcapVersion(415, "2.5.0"), Lobby("10.9.0")));
                // 2.10.0 must count as newer than 2.5.0. Compared as text, "2.10.0" would sort
                // before "2.5.0" and wrongly get an update.
                Assert.Null(handler.GetAcapUpdate(new AcapVersion(415, "2.10.0"), Lobby("10.9.0")));
            }
        }

        [Fact]
        public void ACameraThatRefusesTheCredentialsShowsAnErrorInsteadOfItsApplications()
        {
            // The control awaits on the WinForms thread.
            WinFormsThread.Run(() =>
            {
                using (var site = new DeviceAssistantSite())
                using (var form = new Form())
                {
                    // Changes the root password on the Lobby camera itself, so the credentials the
                    // system holds for it no longer match.
                    site.Camera(DeviceAssistantSite.LobbyId).Accounts.PasswordGroups(new System.Collections.Generic.Dictionary<string, string>
                    {
                        ["action"] = "update", ["user"] = "root", ["pwd"] = "changed-on-the-camera"
                    });
                    // This control is created directly rather than through the item manager, and
                    // the browser is one of its direct children.
                    var control = new CameraAssistantExtension.Admin.CameraAssistant.Forms.CameraAssistantConfigUserControl();
                    form.Controls.Add(control);
                    var browser = control.Controls.OfType<CameraAssistantDeviceBrowser>().Single();
                    browser.ShowView(CameraAssistantBrowserView.Applications);
                    form.Show();
                    // The list selects its first device once it shows its rows; a device can be picked only then.
                    Assert.True(PumpUntil(() => browser.LoadingTask.IsCompleted && browser.SelectedDevice != null), "no device selected");

                    browser.SelectDevice(browser.Devices.Single(d => d.Name == "Lobby"));
                    // The application tab shows errors in its single label; Single fails if the
                    // tab holds more than one.
                    var label = browser.ApplicationTabControl.Controls.OfType<Label>().Single();
                    // The failure message includes the label's current text, so a wrong error can
                    // be seen in the test output.
                    Assert.True(PumpUntil(() => label.Visible && label.Text == CameraAssistantExtension.Properties.Resources.AcapTabErrorOther), "no error shown: " + label.Text);
                    // With ?? an empty list stands in when the control has no states at all.
                    // Either way, no state may exist for the refused camera's serial number.
                    Assert.DoesNotContain(control.GetAcapInstallStates() ?? new System.Collections.Generic.List<AcapInstallState>(), s => s.DeviceSerialNumber == "ACCC8E000501");
                }
            });
        }
    }
}
