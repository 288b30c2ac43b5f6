/*
 * Header bar that can be collapsed. A label shows DividerName, and a click on the arrow button
 * flips IsExpanded, invokes the host's ButtonExpandCollapse handler, and then rotates the arrow
 * image.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview
{
    public partial class MachineDividerBar : UserControl
    {
        internal bool IsExpanded { get; set; } = true;

        public MachineDividerBar()
        {
            InitializeComponent();
            panelDividerBar.BackColor = DraraDex.Blue4;
        }

        internal EventHandler ButtonExpandCollapse { get; set; }

        internal string DividerName 
        { 
            get => labelMachineType.Text;
            set => labelMachineType.Text = value; 
        }

        private void ButtonExpandCollapse_Click(object sender, EventArgs e)
        {
            IsExpanded = !IsExpanded; // Toggle the state before raising the event
            ButtonExpandCollapse?.Invoke(this, e);
            ChangeButtonIcon(IsExpanded); // Update the button icon based on the toggled state
        }

        private void ChangeButtonIcon(bool newState)
        {
            // The same image object is rotated in place each time, so the two turns cancel out.
            // Collapsing from the initial expanded state turns it 270 degrees, and expanding turns
            // it 90 degrees back.
            buttonExpandCollapse.BackgroundImage.RotateFlip(newState ? System.Drawing.RotateFlipType.Rotate90FlipNone : System.Drawing.RotateFlipType.Rotate270FlipNone);
            this.Refresh();
        }

    }
}
