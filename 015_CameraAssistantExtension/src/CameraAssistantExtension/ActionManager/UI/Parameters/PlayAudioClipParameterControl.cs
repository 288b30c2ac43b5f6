/*
 * Edits a play-audio-clip parameter by hosting one child control that lists speaker devices and
 * audio clips and fills the whole area. The Parameter property stores the typed parameter and,
 * whenever it is set, pushes the parameter's clip name into the child's selected value.
 */
using Telvonex.OptimizerCommon.Actions;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public class PlayAudioClipParameterControl : BaseParameterControl
    {
        private DevicesAndListParameterControl control;
        private PlayAudioClipParameter parameter;

        private IContainer components = null;

        /// <summary>
        /// The base constructor runs first with its own InitializeComponent, and then this class's
        /// private InitializeComponent applies its own designer settings.
        /// </summary>
        public PlayAudioClipParameterControl(string description)
            : base(description)
        {
            InitializeComponent();
            
            // Restricts the child's device choice to the platform's speaker kind.
            List<Guid> kindOfDevices = new List<Guid>() { Kind.Speaker };

            control = new DevicesAndListParameterControl("speakers", "clips", kindOfDevices, true, false)
            {
                ListIcon = Resources.Note_24x24,
                ListHeader = "Select audio clip",
            };

            control.ListItemSelected += ListItemSelected;
            // The parameter field has not been assigned yet at this point, so the selection starts
            // from null until Parameter is set.
            control.SelectedParamValue = parameter?.ClipName;
            control.Dock = DockStyle.Fill;

            this.Dock = DockStyle.Fill;
            this.Controls.Add(control);
        }

        public override IParameter Parameter
        {
            get => parameter;
            set
            {
                // Because of the as cast, any other parameter type stores null, and the next line
                // then clears the child's selected value.
                parameter = value as PlayAudioClipParameter;
                control.SelectedParamValue = parameter?.ClipName;
            }
        }

        private void ListItemSelected(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // PlayAudioClipParameterControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Name = "PlayAudioClipParameterControl";
            ResumeLayout(false);
        }
    }
}
