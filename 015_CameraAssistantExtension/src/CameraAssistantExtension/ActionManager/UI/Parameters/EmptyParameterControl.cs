/*
 * A placeholder IParameterControl that holds no parameter. It returns null for every value and is
 * never complete, and its event accessors discard subscribers, so RequiresSaving and
 * IsCompleteChanged never fire.
 */
using Telvonex.OptimizerCommon.Actions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public class EmptyParameterControl : UserControl, IParameterControl
    {
        public EmptyParameterControl()
        {

        }
        public event EventHandler RequiresSaving
        {
            // Empty accessors store no handlers, so subscribing has no effect and unsubscribing
            // has nothing to remove.
            add { }
            remove { }
        }

        public event EventHandler IsCompleteChanged
        {
            add { }
            remove { }
        }

        public IParameter Parameter => null;

        /// <summary>
        /// Always false, and because IsCompleteChanged is never raised, observers never see it
        /// change.
        /// </summary>
        public bool IsComplete => false;

        public string GeneratedName => null;

        public string Description => null;

        public Dictionary<string, string> TrackingProperties => null;

        public Dictionary<string, double> TrackingMetrics => null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmptyParameterControl));
            this.SuspendLayout();
            // 
            // EmptyParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EmptyParameterControl";
            this.ResumeLayout(false);
        }
    }
}
