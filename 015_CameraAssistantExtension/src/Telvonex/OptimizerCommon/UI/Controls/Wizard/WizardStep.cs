/*
 * Base control for one wizard page. It starts hidden, shows itself when the hosting wizard marks
 * it active and hides again when deactivated. It reports changes to its validity and its
 * back-navigation lock through events. Subclasses set IsValid and PreventBackAction to steer the
 * host's Next and Back buttons, and can override OnActivated and OnDeactivated to react when the
 * page changes.
 */
using System;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    public partial class WizardStep : UserControl
    {
        private bool isValid;
        private bool preventBackAction;
        private bool isActive;

        public WizardStep()
        {
            this.InitializeComponent();
            // The page stays hidden until IsActive becomes true, so only the active page shows
            // when all pages share one container.
            this.Visible = false;
        }

        public event EventHandler ValidChanged;
        public event EventHandler PreventBackActionChanged;

        public bool IsValid
        {
            get => this.isValid;
            set
            {
                bool checkValid = isValid;
                isValid = value;
                // The event fires only on a real change, so assigning the same value again raises
                // nothing.
                if (checkValid != this.isValid)
                {
                    ValidChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool PreventBackAction
        {
            get => this.preventBackAction;
            set
            {
                bool checkBackEnabled = preventBackAction;
                preventBackAction = value;
                // As with IsValid, nothing is raised unless the value actually flips.
                if (checkBackEnabled != this.preventBackAction)
                {
                    PreventBackActionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected internal virtual bool IsActive
        {
            get => this.isActive;
            set
            {
                // Assigning the current value again does not re-run OnActivated or OnDeactivated.
                if (this.isActive != value)
                {
                    this.isActive = value;
                    if (this.isActive)
                    {
                        this.OnActivated();
                    }
                    else
                    {
                        this.OnDeactivated();
                    }
                }
            }
        }

        /// <summary>
        /// This is where the page becomes visible, so an override that skips the base method must
        /// set Visible itself.
        /// </summary>
        protected virtual void OnActivated()
        {
            try
            {
                this.Visible = true;
            }
            catch (Exception ex)
            {
                // Errors while showing the page are tracked instead of propagating into the
                // IsActive setter and the host's navigation.
                Tracker.Instance.TrackException(ex);
            }
        }

        protected virtual void OnDeactivated()
        {
            try
            {
                this.Visible = false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
