/*
 * Edits a single action preset through an editable title and a parameter editor chosen by action
 * type, and raises SaveAction when the title or parameters change so the owner can persist the
 * result. The owner reads ActionPreset after the event, and that getter copies the title, type,
 * parameter and description from the controls into the stored preset. Set ActionType before
 * ActionPreset, because the parameter editor is picked from the ActionType field and not from the
 * preset's own type. Assigning a preset shows the form, assigning null hides it, and the close
 * icon hides it and raises FormClosed.
 */
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.ActionManager.UI.Parameters;
using CameraAssistantExtension.ActionManager.UI.Parameters.AudioClips;
using CameraAssistantExtension.ActionManager.UI.Parameters.Siren;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI
{
    internal partial class ActionForm : UserControl
    {
        public event EventHandler SaveAction;
        public event EventHandler FormClosed;

        /// <summary>
        /// The preset being edited; the ActionPreset getter writes the current UI values into this
        /// same instance before returning it.
        /// </summary>
        private ActionPreset actionPreset;
        private IParameterControl parameterControl;
        private ActionType actionType;

        /// <summary>
        /// While false, SaveForm raises no SaveAction, so filling the controls from a preset does
        /// not count as an edit.
        /// </summary>
        private bool autoSaveOn = true;

        public bool Locked { get; set; }
        /// <summary>
        /// Each assignment rebuilds the parameter editor around a fresh default parameter, which
        /// discards any parameter loaded from a preset.
        /// </summary>
        public ActionType ActionType { get { return actionType; } set { actionType = value; UpdateParameterControl(); } }
        public ActionPreset ActionPreset
        {
            get
            {
                // Parameter and Description become null when no parameter editor has been built
                // yet.
                actionPreset.Name = editableTitle.Title;
                actionPreset.ActionType = ActionType;
                actionPreset.Parameter = parameterControl?.Parameter;
                actionPreset.Description = parameterControl?.Description;
                return actionPreset;
            }
            set
            {
                actionPreset = value;

                Visible = actionPreset != null;

                if (actionPreset != null)
                {
                    autoSaveOn = false;
                    editableTitle.Title = actionPreset.Name;
                    // Passes the stored parameter so the editor shows the preset's values instead
                    // of a new default.
                    UpdateParameterControl(actionPreset.Parameter);
                    autoSaveOn = true;
                }
            }
        }

        public ActionForm()
        {
            InitializeComponent();

            Visible = false;

            headerPanel.BackColor = DraraDex.Grey2;

            // Any title change goes through SaveForm, so renaming a preset saves it.
            editableTitle.TextChanged += SaveForm;
            // Clicks on the background, the form and the parameter panel all take the title out of
            // edit mode.
            tableLayoutPanel.Click += ToggleTitleEditMode;
            saveInfo.Text = Resources.ActionFormSaved;
            saveInfo.SetColors(DraraDex.Grey5, Color.White, Color.Transparent, DraraDex.Blue4);
            saveInfoContainer.Hide();

            Click += ToggleTitleEditMode;
            parameterPanel.Click += ToggleTitleEditMode;

            closeIcon.Click += CloseForm;

            // Tints the close image once; the designer's image is replaced by the colorized copy.
            closeIcon.Image = ImageManipulator.Colorize(closeIcon.Image, DraraDex.Grey7);
        }


        private void ToggleTitleEditMode(object sender, EventArgs e)
        {
            try
            {
                editableTitle.ToggleEditMode(false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// With no parameter given, a default instance of the parameter type registered for the
        /// current ActionType is created; First throws if no definition matches that type. The
        /// description comes from the current preset, or is empty when there is none.
        /// </summary>
        private void UpdateParameterControl(IParameter parameter = null)
        {
            string description = actionPreset?.Description ?? string.Empty;

            if (parameter == null)
            {
                var typeDefinition = ActionTypeDefinitionRepository.List.First(a => a.Type == ActionType);
                var type = typeDefinition.ParameterType;

                parameter = (IParameter)Activator.CreateInstance(type);
            }

            switch (ActionType)
            {
                case ActionType.OnScreenControl:
                    parameterControl = new OscParameterControl(parameter, description);
                    break;
                case ActionType.StrobeSiren:
                    parameterControl = new SirenParameterControl(parameter, description);
                    break;
                case ActionType.PlayAudioClip:
                    parameterControl = new AudioClipsParameterControl(parameter, description);
                    break;
                // Types without a dedicated editor get an empty control.
                default:
                    parameterControl = new EmptyParameterControl();
                    break;
            }

            // A save request from the editor unlocks the title, replaces it with the editor's
            // generated name, and then saves.
            parameterControl.RequiresSaving += (o, e) => { editableTitle.AllowEdit = true; editableTitle.Title = parameterControl.GeneratedName; SaveForm(o, e); };
            // The title can be edited only while the parameters are complete, and this is kept up
            // to date by the handler below.
            editableTitle.AllowEdit = parameterControl.IsComplete;
            parameterControl.IsCompleteChanged += (o, e) => editableTitle.AllowEdit = parameterControl.IsComplete;

            // Only editors that are UserControls are placed in the panel, and they replace
            // whatever was shown there before.
            var uc = parameterControl as UserControl;

            if (uc != null)
            {
                uc.AutoSize = true;
                uc.AutoSizeMode = AutoSizeMode.GrowOnly;
                uc.Dock = DockStyle.None;

                parameterPanel.Controls.Clear();
                parameterPanel.Controls.Add(uc);

                uc.Click += ToggleTitleEditMode;
            }
        }

        /// <summary>
        /// While Locked, an error dialog is shown and nothing is saved. Otherwise, with autosave
        /// on, new-preset tracking runs, SaveAction is raised, and the flashing "saved" message is
        /// shown.
        /// </summary>
        private void SaveForm(object sender, EventArgs args)
        {
            try
            {
                if (Locked)
                {
                    new InfoDisplay(Resources.ActionPresetSaveError).ShowDialog();
                    return;
                }

                if (autoSaveOn)
                {
                    TrackIfNewPresetCreated();

                    SaveAction?.Invoke(this, EventArgs.Empty);

                    saveInfoContainer.Show();
                    saveInfo.StartFlashing();
                }
            }
            catch (ArgumentMIPException)
            {
                MessageBox.Show(Resources.ActionPresetAnotherUserText,
                    Resources.ActionPresetAnotherUserCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        [System.ComponentModel.Localizable(false)]
        private void TrackIfNewPresetCreated()
        {
            try
            {
                // Runs before SaveAction is raised, so it sees the Id as it was before any handler
                // ran, and a preset still at Guid.Empty is reported as new.
                if (ActionPreset.Id == Guid.Empty)
                {
                    var properties = parameterControl.TrackingProperties;
                    // If TrackingProperties already holds this key, Add throws, and the catch
                    // records an error instead of the event.
                    properties.Add("ActionType", ActionType.ToString());

                    Tracker.Instance.TrackEvent("New Action Preset Saved",
                        properties,
                        parameterControl.TrackingMetrics);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Couldn't Track New Action Preset Info", ex);
            }
        }

        private void CloseForm(object sender, EventArgs e)
        {
            try
            {
                // The form is hidden before FormClosed is raised, so handlers see it already
                // invisible.
                Visible = false;
                FormClosed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
