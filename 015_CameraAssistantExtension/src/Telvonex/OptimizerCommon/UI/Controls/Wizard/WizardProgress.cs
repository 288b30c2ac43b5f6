/*
 * Builds a horizontal progress strip with one icon per wizard step and a thin bar between
 * neighbouring icons, then recolours it to mark the active step. Init lays out the table columns
 * as icon, bar, icon and so on, and records which PictureBox belongs to which step. SetProgress
 * walks that map and colours icons and bars differently before and after the active step. Init
 * must run before SetProgress, which needs the map and expects each bar to sit right after its
 * icon among the table's controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardProgress : UserControl
    {
        public WizardProgress()
        {
            InitializeComponent();
        }

        public bool ShowLabel { get; set; }

        public void SetProgress()
        {
            // This flag becomes true at the active step and stays true. For steps A, B (active),
            // C: A and the A–B bar are Blue5, B gets the highlighted icon in Blue4, and the B–C
            // bar and C are Grey3.
            bool prevStepsCompleted = false;
            foreach (KeyValuePair<PictureBox, WizardStep> stepIcon in this.stepIcons)
            {
                if (stepIcon.Value.IsActive)
                {
                    stepIcon.Key.Image = ImageManipulator.Colorize(stepIcon.Value.ActiveStepIcon, DraraDex.Blue4);
                    prevStepsCompleted = true;
                }
                else
                {
                    stepIcon.Key.Image = ImageManipulator.Colorize(stepIcon.Value.StepIcon, prevStepsCompleted ? DraraDex.Grey3 : DraraDex.Blue5);
                }

                if (stepIcon.Value != this.steps.Last())
                {
                    // Each bar was added directly after its icon, so it sits at the icon's control
                    // index plus one. The last step has no bar.
                    int progressIndex = this.MainLayoutPanel.Controls.IndexOf(stepIcon.Key) + 1;
                    this.MainLayoutPanel.Controls[progressIndex].BackColor = prevStepsCompleted ? DraraDex.Grey3 : DraraDex.Blue5;    
                }
            }
        }

        public void Init(List<WizardStep> incomingSteps)
        {
            this.steps = incomingSteps;
            this.stepIcons = new Dictionary<PictureBox, WizardStep>();
            this.MainLayoutPanel.ColumnStyles.Clear();
            // n steps need 2n−1 columns, for example 3 icons plus 2 bars makes 5 columns. With
            // fewer than two steps the column count is left unchanged.
            if (!(this.steps.Count < 2))
            {
                this.MainLayoutPanel.ColumnCount = this.steps.Count + this.steps.Count - 1;
            }

            foreach (WizardStep step in this.steps)
            {
                //iconBox
                PictureBox iconBox = new PictureBox()
                {
                    Margin = new Padding(0),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Anchor = AnchorStyles.Left | AnchorStyles.Right,
                    Size = new Size(20, 20),
                    Image = step.StepIcon
                };
                // The icon is the key, so SetProgress can find the bar that follows it in the
                // table.
                this.stepIcons.Add(iconBox, step);

                this.MainLayoutPanel.Controls.Add(iconBox);
                // Icon columns size to their content, while every bar column gets the same percent
                // share, so the bars stretch evenly to fill the remaining width.
                this.MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

                if (step != this.steps.Last())
                {
                    Panel progressSpace = new Panel()
                    {
                        Margin = new Padding(3, 0, 3, 0),
                        BackColor = DraraDex.Grey3,
                        Anchor = AnchorStyles.Left | AnchorStyles.Right,
                        Height = 2
                    };
                    this.MainLayoutPanel.Controls.Add(progressSpace);
                    this.MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1));
                }
            }
        }
    }
}
