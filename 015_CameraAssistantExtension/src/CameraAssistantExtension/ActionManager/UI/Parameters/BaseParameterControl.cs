/*
 * Common base for parameter editor controls. It holds a description and generated name, and gives
 * subclasses virtual Parameter, IsComplete and DeviceCount members to override. Subclasses notify
 * their host through the RequiresSaving and IsCompleteChanged events, which they raise with the
 * protected Trigger methods.
 */
using Telvonex.OptimizerCommon.Actions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public class BaseParameterControl : UserControl
    {
        public string GeneratedName { get; protected set; } = string.Empty;

        public string Description { get; protected set; } = string.Empty;

        public virtual int DeviceCount { get; } = 0;

        private IContainer components = null;

        /// <summary>
        /// A call with no arguments binds to this constructor rather than the one with an optional
        /// argument, because C# prefers the overload without defaulted parameters.
        /// </summary>
        public BaseParameterControl()
        {
            InitializeComponent();
            Description = string.Empty;
        }

        public BaseParameterControl(string description = "")
        {
            InitializeComponent();
            Description = description;
        }

        public event EventHandler RequiresSaving;

        public event EventHandler IsCompleteChanged;

        public virtual IParameter Parameter { get; set; }

        /// <summary>
        /// Getter-only with no body, so it reports false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsComplete { get; }

        /// <summary>
        /// Being protected, only this class and derived controls can raise the event; with no
        /// subscriber, nothing happens.
        /// </summary>
        protected void TriggerSave()
        {
            RequiresSaving?.Invoke(this, EventArgs.Empty);
        }

        protected void TriggerIsCompleteChanged()
        {
            IsCompleteChanged?.Invoke(this, EventArgs.Empty);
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
            // BaseParameterControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Name = "BaseParameterControl";
            ResumeLayout(false);
        }
    }
}
