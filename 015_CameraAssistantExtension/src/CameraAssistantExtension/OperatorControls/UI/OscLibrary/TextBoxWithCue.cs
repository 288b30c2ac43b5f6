/*
 * Text entry with a cue label, a border and a validation area that shows either a check mark or
 * the first failing validator's message. Typing runs every validator in Validation.
 * ValidationChanged is raised only when the pass/fail state flips, and TextChangedByUser is raised
 * unless the change came through the Text setter. A hidden control counts as valid and reports
 * empty text, so hidden fields neither block nor feed a form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;
using DraraDex = Telvonex.OptimizerCommon.UI.Util.DraraDex;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public partial class TextBoxWithCue : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// True only while the Text setter writes to input, during which OnTextChanged runs
        /// synchronously and must not report a user edit.
        /// </summary>
        private bool suspendTextChangedEvent;
        /// <summary>
        /// Checked in order; an empty list always passes.
        /// </summary>
        public List<IFieldValidation> Validation { get; set; } = new List<IFieldValidation>();

        public event EventHandler ValidationChanged;
        public event EventHandler TextChangedByUser;

        public TextBoxWithCue()
        {
            InitializeComponent();
            cueLabel.ForeColor = DraraDex.Grey5;
            checkIcon.Image = ImageManipulator.Colorize(Resources.Check_NoCircle_16x16, DraraDex.Grey4);
            errorLabel.ForeColor = DraraDex.Red;

            input.TextChanged += OnTextChanged;

            // Clicks on the surrounding panels and labels move focus into the input with the caret
            // at the end.
            paddingPanel.Click += SelectControl;
            validationPanel.Click += SelectControl;
            cueLabel.Click += SelectControl;
            errorLabel.Click += SelectControl;
        }


        public Font Font
        {
            get => input.Font;
            set => input.Font = value;
        }

        public bool ReadOnly
        {
            get => input.ReadOnly;
            set => input.ReadOnly = value;
        }

        public ScrollBars ScrollBars
        {
            get => input.ScrollBars;
            set => input.ScrollBars = value;
        }

        /// <summary>
        /// Starts true, so a new control counts as valid before any edit.
        /// </summary>
        private bool isValidated = true;
        public bool IsValidated
        {
            get => isValidated || !Visible;
            private set => isValidated = value;
        }

        [Localizable(true)]
        public string Cue
        {
            get => cueLabel.Text;
            set => cueLabel.Text = value;
        }

        public new string Text
        {
            get => Visible ? input.Text : string.Empty;
            set
            {
                suspendTextChangedEvent = true;
                // Null is stored as empty text.
                input.Text = value ?? string.Empty;
                // This runs after the refresh in OnTextChanged, so a programmatic empty value
                // hides the validation area that the text change had shown.
                UpdateValidationFeedback(!string.IsNullOrEmpty(value));
                suspendTextChangedEvent = false;
            }
        }

        public bool Multiline
        {
            get => input.Multiline;
            set => input.Multiline = value;
        }
   
        public  void Select(bool selectAll)
        {
            input.Focus();
            if (selectAll)
            {
                input.Select(0, input.Text.Length);
            }
            else
            {
                input.Select(input.Text.Length, 0);
            }
        }
        public void SelectLabel()
        {
            // Collapses any selection to the end before moving focus to the cue label.
            input.Select(input.Text.Length,0);
            cueLabel.Focus();
        }

        /// <summary>
        /// Shows an external message in place of the check mark; the next text change or Text
        /// assignment replaces it with validator output.
        /// </summary>
        public void SetErrorMessage(string message)
        {
            errorLabel.Text = message;
            errorLabel.Visible = true;
            validationPanel.Visible = true;
            checkIcon.Visible = false;
        }

        private void UpdateValidationFeedback(bool visible)
        {
            validationPanel.Visible = visible;
            // Both follow IsValidated, so a hidden control shows the check mark.
            checkIcon.Visible = IsValidated;
            errorLabel.Visible = !IsValidated;
            errorLabel.Text = string.Empty;
            if (!IsValidated)
            {
                // Validators run again here to find the message, and only the first one that fails
                // is shown, even if later ones would fail as well.
                foreach (var validator in Validation)
                {
                    if (!validator.Validate(input.Text, out var message))
                    {
                        errorLabel.Text = message;
                        break;
                    }
                }
            }
        }

        private void SelectControl(object sender, EventArgs args)
        {
            try
            {
                Select(false);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            try
            {
                var currentState = IsValidated;
                // Compared with the previous value so that ValidationChanged fires only on a flip,
                // for example from valid to invalid, and not on every keystroke while the text
                // stays invalid.
                IsValidated = Validation.All(v => v.Validate(input.Text, out var message));

                if (currentState != IsValidated)
                {
                    ValidationChanged?.Invoke(this, EventArgs.Empty);
                }

                // False only while the Text setter writes, so programmatic changes still update
                // validation but are not reported as user edits.
                if (!suspendTextChangedEvent)
                {
                    TextChangedByUser?.Invoke(this, EventArgs.Empty);
                }

                UpdateValidationFeedback(true);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }
    }
}
