using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI;

namespace CameraAssistantExtension.Speaker.Common.UI
{
    /// <summary>
    /// Chooses which speakers, folders and zones the Smart Client's speaker side panel lists: a
    /// checked list of all of them, each check written straight into the group's
    /// ShowInSidePanelList. The caller saves the configuration.
    /// </summary>
    public class SidePanelGlobalListManagerForm : OptimizerForm
    {
        private readonly CheckedListBox groupListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = nameof(AudioGroup.Name) };
        private readonly List<AudioGroup> globalList;

        public SidePanelGlobalListManagerForm(List<AudioGroup> globalList)
        {
            this.globalList = globalList;
            Text = Resources.Settings;
            Width = 360;
            Height = 420;
            var doneButton = new Button { Text = Resources.Ok, Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(groupListBox);
            Controls.Add(doneButton);
            AcceptButton = doneButton;

            foreach (var audioGroup in globalList.Where(g => g != null))
            {
                groupListBox.Items.Add(audioGroup, audioGroup.ShowInSidePanelList);
            }
            groupListBox.ItemCheck += (s, e) => ((AudioGroup)groupListBox.Items[e.Index]).ShowInSidePanelList = e.NewValue == CheckState.Checked;
        }
    }
}
