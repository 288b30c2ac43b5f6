using System;
using System.IO;
using System.Linq;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement;
using CameraAssistantExtension.SecureEntry.Management;
using CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement;
using CameraAssistantExtension.SecureEntry.Services;
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using CameraAssistantExtension.SecureEntry.Services.License;
using Telvonex.OptimizerCommon.RoleSettings.SecureEntry;
using Telvonex.Stubs.VmsHost;
using Telvonex.Tests.EventServer;
using VideoOS.Platform;
using Xunit;
using EventServerHost = Telvonex.Stubs.VmsHost.EventServer;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>
    /// The Secure Entry setup node's services against the access-control service stand-in, with the token from the
    /// host's Event Server part (WelvaTec's authorization), and the licence gate of the cardholder management.
    /// </summary>
    [Collection("VideoOS site")]
    public class SecureEntrySetupTests
    {
        public SecureEntrySetupTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
        }

        [Fact]
        public void TheDevicesPageListsTheServiceDevicesWithTheTokenTheEventServerHandsOut()
        {
            using (var service = new SecureEntryService())
            {
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                var eventServer = StartEventServer();
                try
                {
                    Assert.True(eventServer.AccessControl.Single().WaitForConfiguration(TimeSpan.FromSeconds(90)), "the event server did not connect to the service");
                    using (var connectionInfoProvider = new ConnectionInfoProvider())
                    {
                        var devices = new DeviceManagementService(connectionInfoProvider).GetAllAsync().Result;

                        // The default and status views of a device come back as one.
                        var device = Assert.Single(devices);
                        Assert.Equal("Front door controller", device.Name);
                        Assert.True(device.Online);
                        Assert.Equal(2, device.ConfigurableDoors);
                        Assert.Equal((string)service.State.Devices[0]["eTag"], device.DefaultViewETag);
                    }
                }
                finally
                {
                    eventServer.Close();
                }
            }
        }

        [Fact]
        public void TheDoorLicenceTabReadsTheServiceDoorsAndAllocatesNoFewerLicences()
        {
            // The devices page's discovery tab (DiscoveryVM) needs WPF's CollectionViewSource and dispatcher: not run here.
            using (var service = new SecureEntryService())
            {
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                var type = EnvironmentManager.Instance.EnvironmentType;
                var eventServer = StartEventServer();
                var node = new SecureEntryItemManager();
                try
                {
                    Assert.True(eventServer.AccessControl.Single().WaitForConfiguration(TimeSpan.FromSeconds(90)), "the event server did not connect to the service");
                    // The node runs in the Management Client.
                    EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
                    node.Init();
                    using (var connectionInfoProvider = new ConnectionInfoProvider())
                    using (var tab = new DoorLicensesVM(new SecureEntryLicenseService(connectionInfoProvider)) { IsEnabled = true })
                    {
                        // The setup screen sends the activated door count (none here) when it opens.
                        service.State.DoorLicenses["licenseCount"] = 7;
                        var licences = new SecureEntryLicenseService(connectionInfoProvider).UpdateDoorLicenseCountAsync(DoorLicenseHandler.Instance.ActivatedDoorCount).Result;
                        Assert.Equal(0, licences.LicenseCount);
                        Assert.Equal(0, (int)service.State.DoorLicenses["licenseCount"]);

                        // The management tab estimated 2 doors; the service has 3.
                        tab.InitAsync(2).Wait();

                        Assert.True(tab.IsEnabled);
                        Assert.Equal(3, tab.ExistingDoorCount);
                        Assert.Equal(3, tab.AllocatedDoorLicenseCount);
                        Assert.Equal(3, DoorLicenseHandler.Instance.AllocatedDoorCount);
                        tab.DecrementLicenseAllocationCommand.Execute(null);
                        Assert.True(tab.HasValidationError);
                        Assert.False(tab.CanApply);
                        tab.UserAllocatedDoorLicenseCount = 5;
                        tab.ApplyUserAllocatedDoorLicenseCountCommand.Execute(null);
                        Assert.Equal(5, DoorLicenseHandler.Instance.LicenseRequest.Single().Counter);
                    }
                }
                finally
                {
                    node.Close();
                    eventServer.Close();
                    EnvironmentManager.Instance.EnvironmentType = type;
                }
            }
        }

        [Fact]
        public void ARefusedTokenRequestReachesTheDevicesPageAsADeviceManagementError()
        {
            // An event server without the access-control service's files refuses the token: not installed.
            var emptyFolder = Path.Combine(Path.GetTempPath(), "telvonex-secureentry-none-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(emptyFolder);
            Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_DATA", emptyFolder);
            new SecureEntryPermissionItemManager().InitDefaultPermissions();
            var eventServer = StartEventServer();
            try
            {
                // Refused once the plug-in has set up its authorization (see StartEventServer).
                Assert.Throws<AggregateException>(() => SecureEntryTests.Authorize());
                using (var connectionInfoProvider = new ConnectionInfoProvider())
                {
                    var error = Assert.Throws<AggregateException>(() => new DeviceManagementService(connectionInfoProvider).GetAllAsync().Wait()).InnerException;

                    // The devices page disables its tabs on this error instead of failing.
                    var deviceError = Assert.IsType<SecureEntryDeviceManagementException>(error);
                    Assert.Contains("ServerNotInstalled", deviceError.Message);
                }
            }
            finally
            {
                eventServer.Close();
                Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_DATA", null);
            }
        }

        [Fact]
        public void CardholderManagementIsRefusedWhileNoDoorIsActivated()
        {
            // The role grants the cardholder permission: only the door licence (none activated) keeps the screens out.
            var permissions = new SecureEntryPermissionItemManager();
            permissions.InitDefaultPermissions();
            Assert.True(permissions.IsGranted(SecureEntryPermissionItemManager.CardholdersRWPermissionItemId));
            var type = EnvironmentManager.Instance.EnvironmentType;
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", "http://127.0.0.1:9/");
            var loaded = PluginLoader.Load(new[] { typeof(CardholderManagementViewItemPlugin).Assembly.Location });
            try
            {
                loaded.Init();
                var definition = loaded.Initialized.Single();

                Assert.Equal(0, DoorLicenseHandler.Instance.ActivatedDoorCount);
                Assert.DoesNotContain(definition.ViewItemPlugins, p => p is CardholderManagementViewItemPlugin);
                Assert.DoesNotContain(definition.WorkSpacePlugins, p => p is CardholderManagementWorkSpacePlugin);
            }
            finally
            {
                loaded.Close();
                DoorLicenseHandler.Instance.Close();
                EnvironmentManager.Instance.EnvironmentType = type;
                Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", null);
            }
        }

        /// <summary>The host's Event Server part with the WelvaTec assembly, as the README starts it.</summary>
        private static EventServerHost StartEventServer()
        {
            var loaded = PluginLoader.Load(new[] { typeof(Telvonex.EventServer.SecureEntryPluginDefinition).Assembly.Location });
            var eventServer = new EventServerHost(loaded);
            eventServer.Start(new Options { Event = true });
            // The plug-in sets up its token authorization on the configuration indication the host posts; sent
            // here as well, that is done before a test asks for a token, unless the host's is still doing it (this
            // one then returns at once).
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Server.ConfigurationChangedIndication, SiteFile.Current.ManagementServer.FQID));
            return eventServer;
        }
    }
}
