/*
 * Tests DeviceListManager's password reset on a site whose cameras hold their own accounts.
 * FindDevices lists the hardware from the root of the device finder and wraps it in a new manager.
 * ResetPasswordsAsync then works through the entries and records a status per entry. Each test
 * compares the hardware's UserName and Password properties in the VMS with the account the camera
 * holds. A second manager is built for a second reset, so it starts from a fresh list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CameraAssistantExtension.PasswordManagement;
using Telvonex.OptimizerCommon.Util;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class PasswordResetTests
    {
        /// <summary>
        /// Each call builds a new list from the site as it is now, so a second manager sees the
        /// credentials the first reset wrote.
        /// </summary>
        private static DeviceListManager FindDevices()
        {
            return new DeviceListManager(new DeviceFinder(false, false).FindAll("/", false));
        }

        [Fact]
        public void ResetCreatesTheAccountOnTheCameraThenChangesItAndTheVmsKeepsTheCredentials()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId))
            {
                var hardware = site.HardwareItem(CameraAssistantSite.EntranceId);
                var manager = FindDevices();
                var entrance = manager.ProgressDataList.Single(p => p.Name == hardware.Name);
                // Entrance must be selected for the reset; if it is not, the entry's Info explains
                // why in the failure message.
                Assert.True(entrance.IsSelected, entrance.Info);

                // Waits until all entries are done, with no timeout.
                manager.ResetPasswordsAsync(CancellationToken.None).Wait();

                Assert.Equal(ProgressStatus.Done, entrance.ProgressStatus);
                // After the first reset the VMS uses the created account instead of its earlier
                // user.
                Assert.Equal(DeviceListManager.AccountName, hardware.Properties["UserName"]);
                var firstPassword = hardware.Properties["Password"];
                // The camera holds the same password the VMS stored, so the two stay in step.
                Assert.Equal(firstPassword, site.Camera(CameraAssistantSite.EntranceId).Accounts.PasswordOf(DeviceListManager.AccountName));

                // The account now exists on the camera, so a second reset changes its password.
                var again = FindDevices();
                again.ResetPasswordsAsync(CancellationToken.None).Wait();

                Assert.Equal(ProgressStatus.Done, again.ProgressDataList.Single(p => p.Name == hardware.Name).ProgressStatus);
                // A second reset writes a new password rather than keeping the first one.
                Assert.NotEqual(firstPassword, hardware.Properties["Password"]);
                // The camera and the VMS still agree after the change.
                Assert.Equal(hardware.Properties["Password"], site.Camera(CameraAssistantSite.EntranceId).Accounts.PasswordOf(DeviceListManager.AccountName));
            }
        }

        [Fact]
        public void AnAccountListedAfterAnAdministratorWithAHyphenIsFoundAndChanged()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId))
            {
                var hardware = site.HardwareItem(CameraAssistantSite.EntranceId);
                var accounts = site.Camera(CameraAssistantSite.EntranceId).Accounts;
                // The camera lists its administrators as admin="root,site-admin,xprotect".
                foreach (var user in new[] { "site-admin", DeviceListManager.AccountName })
                {
                    // The loop adds "site-admin" before the account, so in the camera's admin list
                    // the account comes right after a name with a hyphen.
                    accounts.PasswordGroups(new Dictionary<string, string> { { "action", "add" }, { "user", user }, { "pwd", "before-" + user }, { "sgrp", "admin" } });
                }
                var manager = FindDevices();

                manager.ResetPasswordsAsync(CancellationToken.None).Wait();

                var entrance = manager.ProgressDataList.Single(p => p.Name == hardware.Name);
                Assert.Equal(ProgressStatus.Done, entrance.ProgressStatus);
                // The account's password has changed from the one added above.
                Assert.NotEqual("before-" + DeviceListManager.AccountName, accounts.PasswordOf(DeviceListManager.AccountName));
                // The camera now has the same password as the VMS.
                Assert.Equal(hardware.Properties["Password"], accounts.PasswordOf(DeviceListManager.AccountName));
            }
        }

        [Fact]
        public void ACameraThatRefusesOrIsOfflineKeepsTheVmsCredentials()
        {
            using (var site = new CameraAssistantSite(CameraAssistantSite.EntranceId, CameraAssistantSite.GateId))
            {
                var refusing = site.HardwareItem(CameraAssistantSite.GateId);
                // With a password the camera does not accept, Gate refuses the reset's requests.
                refusing.Properties["Password"] = "not the camera's";
                // Yard's id is not among those passed to the site, and the test treats its
                // hardware as offline.
                var offline = site.HardwareItem(CameraAssistantSite.YardId);
                var manager = FindDevices();

                manager.ResetPasswordsAsync(CancellationToken.None).Wait();

                var gate = manager.ProgressDataList.Single(p => p.Name == refusing.Name);
                Assert.Equal(ProgressStatus.Error, gate.ProgressStatus);
                // A refusal is reported as a connection error, and the VMS keeps its old user.
                Assert.Equal(ErrorType.ErrorConnection, gate.Error);
                Assert.Equal("root", refusing.Properties["UserName"]);
                // Gate never received the account, so the camera has no password for it.
                Assert.Null(site.Camera(CameraAssistantSite.GateId).Accounts.PasswordOf(DeviceListManager.AccountName));

                var yard = manager.ProgressDataList.Single(p => p.Name == offline.Name);
                // Yard is marked not supported and is not reset, so its stored password stays as
                // it was.
                Assert.False(yard.IsSupported);
                Assert.NotEqual(ProgressStatus.Done, yard.ProgressStatus);
                Assert.Equal("pass-201", offline.Properties["Password"]);

                // The other maker's hardware is not listed at all.
                Assert.DoesNotContain(manager.ProgressDataList, p => p.Name == "Other maker hardware");
            }
        }
    }
}
