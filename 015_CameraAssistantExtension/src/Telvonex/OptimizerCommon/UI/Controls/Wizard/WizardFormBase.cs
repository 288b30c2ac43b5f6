/*
 * A user control that hosts an ordered list of WizardStep pages in one container and shows one
 * page at a time. It drives the Back and Next buttons and a WizardProgress strip from the active
 * page. Init registers each page, subscribes to its ValidChanged and PreventBackActionChanged
 * events, builds the progress strip and activates the first page. The button handlers move
 * currentStepIndex by one through SetNewActiveStep, which swaps page visibility through IsActive
 * and refreshes button state and progress. Pressing Next on the last page calls RunFinishAction,
 * which raises OnCompleted.
 */
namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Telvonex.OptimizerCommon.Tracking;
    using Telvonex.OptimizerCommon.UI.Util;
    using JetBrains.Annotations;

    public partial class WizardFormBase : UserControl
    {
        public WizardFormBase()
        {
            this.InitializeComponent();
        }

        public event EventHandler OnCompleted;

        [PublicAPI]
        public bool IsCompleted
        {
            // True only when every registered step reports IsValid; with no steps at all it is
            // true.
            get => this.steps.All(s => s.IsValid);
        }

        [PublicAPI]
        public void Init([CanBeNull] System.Collections.Generic.List<WizardStep> incomingSteps)
        {
            // A null list does nothing at all, not even the button styling.
            if (incomingSteps != null)
            {
                this.InitUI();

                foreach (WizardStep step in incomingSteps)
                {
                    this.AddStep(step);
                }

                // The progress icons are built from the same list in the same order, so icon
                // positions line up with step indices.
                this.wizardProgress.Init(incomingSteps);
                // AddStep has already set currentStepIndex to 0, so index 0 is both the previous
                // and the new step here, and the first page simply becomes active and visible.
                this.SetNewActiveStep(0);
            }
        }

        [PublicAPI]
        [Localizable(false)]
        public void GoToStep(Type type)
        {
            // Only an exact runtime type matches, so a subclass of type does not. If several steps
            // share the type, the first one wins.
            WizardStep destinationStep = this.steps.FirstOrDefault(s => s.GetType() == type);
            if (destinationStep == null)
            {
                throw new Exception($"Wizard step of type {type} not found");
            }

            int newIndex = this.steps.IndexOf(destinationStep);
            if (newIndex < 0)
            {
                throw new Exception("Wizard step not found");
            }

            this.SetNewActiveStep(newIndex);
        }

        /// <summary>
        /// Override this to change what finishing does; the base only raises OnCompleted.
        /// </summary>
        protected virtual void RunFinishAction()
        {
            this.OnCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void InitUI()
        {
            this.nextBtn.ForeColor = System.Drawing.Color.White;
            this.nextBtn.BackColor = DraraDex.Blue4;
            this.nextBtn.FlatAppearance.BorderSize = 0;
            this.backBtn.ForeColor = DraraDex.Grey8;
            this.backBtn.BackColor = DraraDex.Grey2;
            this.backBtn.FlatAppearance.BorderColor = DraraDex.Grey2;
        }

        /// <summary>
        /// Null steps are skipped. Every step stays docked in StepContainer, and only the active
        /// one is visible, because WizardStep hides itself until activated.
        /// </summary>
        private void AddStep(WizardStep newWizardStep)
        {
            if (newWizardStep != null)
            {
                newWizardStep.ValidChanged += this.NewWizardStep_ValidChanged;
                newWizardStep.PreventBackActionChanged += this.NewWizardStep_PreventBackActionChanged;
                newWizardStep.Dock = DockStyle.Fill;

                this.steps.Add(newWizardStep);
                this.StepContainer.Controls.Add(newWizardStep);
                // The first added step moves the index from -1 to 0, so SetNewActiveStep always
                // has a valid previous step to deactivate.
                if (this.currentStepIndex == -1)
                {
                    this.currentStepIndex = 0;
                }
            }
        }

        private void SetNewActiveStep(int newStepIndex)
        {
            // Out-of-range indices are ignored, which also makes this a no-op when no steps were
            // added.
            if (newStepIndex >= 0 && newStepIndex < this.steps.Count)
            {
                WizardStep prevStep = this.steps[this.currentStepIndex];
                WizardStep newStep = this.steps[newStepIndex];
                this.currentStepIndex = newStepIndex;
                // Deactivating before activating matters when both indices are the same: the page
                // is hidden and then shown again, ending up active.
                prevStep.IsActive = false;
                newStep.IsActive = true;
                this.backBtn.Enabled = !newStep.PreventBackAction;
                this.backBtn.BackColor = newStep.PreventBackAction ? DraraDex.Grey2 : DraraDex.Grey3;
                this.backBtn.FlatAppearance.BorderColor = newStep.PreventBackAction ? DraraDex.Grey1 : DraraDex.Grey3;
                // On the last step Next stays enabled even when that step is invalid, and it turns
                // yellow with the DoneLabel text. For example, with 3 steps index 2 counts as
                // last.
                this.nextBtn.Enabled = newStep.IsValid || this.currentStepIndex == this.steps.Count - 1;
                this.nextBtn.BackColor = this.currentStepIndex == this.steps.Count - 1 ? DraraDex.Yellow4 : DraraDex.Blue4;
                this.nextBtn.Text = this.currentStepIndex == this.steps.Count - 1 ? ResourcesCommon.DoneLabel : ResourcesCommon.NextLabel;
                this.wizardProgress.SetProgress();
            }
        }

        #region Events
        private void NextBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // On any step but the last, Next moves forward one step; on the last it finishes
                // the wizard instead.
                if (this.currentStepIndex + 1 < this.steps.Count)
                {
                    this.SetNewActiveStep(this.currentStepIndex + 1);
                }
                else
                {
                    this.RunFinishAction();
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown by OnCompleted handlers, are tracked instead
                // of escaping the click event.
                Tracker.Instance.TrackException(ex);
            }
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.currentStepIndex - 1 >= 0)
                {
                    this.SetNewActiveStep(this.currentStepIndex - 1);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void NewWizardStep_ValidChanged(object sender, EventArgs e)
        {
            // Next is refreshed from the current step's IsValid, whichever step raised the event.
            this.nextBtn.Enabled = this.steps[this.currentStepIndex].IsValid;
        }

        private void NewWizardStep_PreventBackActionChanged(object sender, EventArgs e)
        {
            // Back is refreshed from the current step as well, not from the sender.
            this.backBtn.Enabled = !this.steps[this.currentStepIndex].PreventBackAction;
        }
        #endregion
    }
}
