using System;
using System.Linq;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.RootNode;
using CameraAssistantExtension.Properties;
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
            using (new CameraAssistantSite())
            {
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
}
