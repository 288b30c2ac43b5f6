/*
 * Opens the admin nodes' detail controls on a freshly loaded site and checks what they show or
 * write. The root node must list the tools by their node names. The role-settings checkbox must
 * write straight to the role-setting store.
 */
using System.Linq;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.RootNode;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.RoleSettings;
using Telvonex.OptimizerCommon.RoleSettings;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    [Collection("VideoOS site")]
    public class AdminNodesTests
    {
        /// <summary>
        /// Yields every descendant of the control, depth first with each parent before its
        /// children; the control itself is not included.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        [Fact]
        public void TheRootNodeListsTheToolsWithTheirNodeNames()
        {
            using (new CameraAssistantSite())
            {
                var manager = new RootNodeManager();
                using (var control = manager.GenerateDetailUserControl())
                {
                    var texts = All(control).OfType<RichTextBox>().Select(r => r.Text).ToList();

                    Assert.True(texts.Count >= 8);
                    Assert.Contains(texts, t => t.Contains(Resources.PasswordResetNode));
                    Assert.Contains(texts, t => t.Contains(Resources.MetadataConfigurationNodeName));
                }
                // Called after the using block has already disposed the control.
                manager.ReleaseUserControl();
            }
        }

        [Fact]
        public void RoleSettingsAreSwitchedOnInTheStore()
        {
            using (new CameraAssistantSite())
            {
                var service = new RoleSettingService();
                // Stores a fresh configuration so the checkbox starts unchecked, whatever an
                // earlier test saved.
                service.Save(new RoleSettingConfiguration());
                var manager = new RoleSettingsManager(false);
                using (var control = manager.GenerateDetailUserControl())
                {
                    var enable = All(control).OfType<CheckBox>().Single();
                    Assert.False(enable.Checked);

                    enable.Checked = true;

                    // No save call is made, so setting Checked alone must have written the flag to
                    // the store.
                    Assert.True(service.Load().EnableRoleSettings);
                }
            }
        }
    }
}
