using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.RootNode;
using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.RoleSettings;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class DefinitionTests
    {
        [Fact]
        public void InitInTheManagementClientRegistersTheAdminNodes()
        {
            // The site's logon user is an administrator, who sees every tool; the service keeps the user's rights for the
            // process, which in this test run has played other users before.
            SiteFile.Load(SiteFile.DefaultPath());
            foreach (var name in new[] { "isAdmin", "roleSettingConfiguration" })
            {
                typeof(RolePermissionService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            var type = EnvironmentManager.Instance.EnvironmentType;
            // The online check goes to a closed port here, so no device is collected.
            Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", "http://127.0.0.1:9/");
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administration;
            var loaded = PluginLoader.Load(new[] { typeof(RootNodeManager).Assembly.Location });
            try
            {
                loaded.Init();
                var tree = new ManagementClient(loaded).BuildTree().Single();
                var nodes = tree.Nodes.Cast<TreeNode>().ToList();
                var tools = nodes.Single(n => n.Text == Resources.RootNodeName).Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();

                Assert.Contains(nodes, n => n.Text == Resources.RoleSettingsNode);
                Assert.Contains(Resources.PasswordResetNode, tools);
                Assert.Contains(Resources.DeviceAssistantNode, tools);
                Assert.Contains(Resources.SecureEntryConfigurationNodeName, tools);
            }
            finally
            {
                loaded.Close();
                EnvironmentManager.Instance.EnvironmentType = type;
                Environment.SetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL", null);
            }
        }
    }
}
