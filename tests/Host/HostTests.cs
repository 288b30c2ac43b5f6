/*
 * Tests the host by loading a plug-in and building the management tree, and by sending a driver
 * command through a recording server to a camera server. The constructor loads the default site
 * before each test, because the tests in this collection share site state.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.Stubs.Camera;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Host
{
    [Collection("VideoOS site")]
    public class HostTests
    {
        public HostTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
        }

        [Fact]
        public void HostLoadsDefinitionCallsInitAndShowsItsNodesAndItems()
        {
            // The item is saved before the plug-in loads, so the tree can only show it by reading
            // it from the configuration.
            var stored = new Item(new FQID(Configuration.Instance.ServerFQID.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, HostTestDefinition.ItemKind), "Stored test item");
            Configuration.Instance.SaveItemConfiguration(HostTestDefinition.PluginId, stored);

            var loaded = PluginLoader.Load(new[] { typeof(HostTestDefinition).Assembly.Location });
            loaded.Init();
            var definition = loaded.Initialized.OfType<HostTestDefinition>().Single();
            // The tree is built while the plug-in is initialized, and Close comes after it. The
            // first assertion then checks that Close reset the flag.
            var tree = new ManagementClient(loaded).BuildTree();
            loaded.Close();

            Assert.False(definition.Initialized);
            var root = tree.Single(n => n.Text == "Host test plug-in");
            // The root has one child node, the item node, whose children are the stored items.
            var node = root.Nodes.Cast<System.Windows.Forms.TreeNode>().Single();
            Assert.Equal("Test items", node.Text);
            Assert.Contains("Stored test item", node.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void DriverCommandReachesTheCameraAndComesBack()
        {
            var site = SiteFile.Current;
            var camera = Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == "Entrance camera");
            // Only the hardware of "Entrance camera" gets a camera server.
            var hardware = site.HardwareOf(camera);
            var servers = CameraServer.StartAll(site, new[] { hardware.Name });
            var recorder = new RecordingServer(new LoadedPlugins());
            // Starts a recording server with no plug-ins to carry the driver command to the camera
            // server.
            recorder.Start(false);
            try
            {
                var sender = new DriverCommandSender(camera.FQID);
                // Asks the camera for its firmware version parameter. The answer must hold the
                // FirmwareVersion that the site records for the hardware.
                var answer = sender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Properties.Firmware.Version").Result;

                Assert.Contains("Properties.Firmware.Version=" + hardware.Properties["FirmwareVersion"], answer);
            }
            finally
            {
                recorder.Close();
                // Camera servers are disposed after the recording server closes.
                servers.ForEach(s => s.Dispose());
            }
        }
    }
}
