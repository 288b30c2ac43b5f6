/*
 * Wraps a drop-down list of audio targets in a user control and raises ZoneSelected when the user
 * picks one. The list is rebuilt from the audio target manager each time it drops down and
 * whenever SelectedAudioTarget is set, and the earlier choice is kept by id. A filling flag stops
 * those rebuilds and selections made in code from raising the event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.ActionManager.UI.AudioTargets
{
    /// <summary>
    /// Picks the audio target (zone) an audio clip action plays on, from the targets of the current
    /// audio management mode.
    /// </summary>
    [Localizable(false)]
    public class ZoneSelectionControl : UserControl
    {
        private readonly Label label = new Label { Dock = DockStyle.Top, Text = "Audio zone", AutoSize = true, ForeColor = DraraDex.Grey9 };
        private readonly ComboBox zones = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(IAudioTarget.Name) };
        /// <summary>
        /// True while the code itself changes the list or the selection, so the
        /// SelectedIndexChanged handler stays silent.
        /// </summary>
        private bool filling;

        public ZoneSelectionControl()
        {
            Dock = DockStyle.Fill;
            // Both controls dock to the top, and the control added last is docked first, so the
            // label sits above the combo box.
            Controls.Add(zones);
            Controls.Add(label);
            // Reloads the targets every time the list opens, so it shows the current accessible
            // targets.
            zones.DropDown += (o, e) => FillZones();
            zones.SelectedIndexChanged += (o, e) =>
            {
                if (!filling && zones.SelectedItem is IAudioTarget)
                {
                    ZoneSelected?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler ZoneSelected;

        /// <summary>
        /// The chosen target; null while none is chosen. Setting it raises no event.
        /// </summary>
        public IAudioTarget SelectedAudioTarget
        {
            get => zones.SelectedItem as IAudioTarget;
            set
            {
                // Refills the list first so the value is looked up among the current targets.
                FillZones();
                filling = true;
                // Matches by Id, not by the reference passed in; a null value or an id not in the
                // list leaves nothing selected.
                zones.SelectedItem = zones.Items.Cast<IAudioTarget>().FirstOrDefault(z => z.Id == value?.Id);
                filling = false;
            }
        }

        private void FillZones()
        {
            // Read before Clear, which drops the selection; the same id is selected again after
            // the refill if it is still listed.
            var selectedId = SelectedAudioTarget?.Id;
            filling = true;
            zones.Items.Clear();
            // Only accessible targets are listed, sorted by name.
            foreach (var target in AudioTargetClientManager.Instance.GetAllAudioTargets().Where(t => t.IsAccessible).OrderBy(t => t.Name))
            {
                zones.Items.Add(target);
            }
            zones.SelectedItem = zones.Items.Cast<IAudioTarget>().FirstOrDefault(z => z.Id == selectedId);
            filling = false;
        }
    }
}
