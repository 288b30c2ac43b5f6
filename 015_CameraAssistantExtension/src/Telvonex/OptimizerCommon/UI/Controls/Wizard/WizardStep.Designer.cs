using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    public partial class WizardStep
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        [Localizable(false)]
        public Image StepIcon { get; set; } = new OptimizerCommonResource("UI.Controls.Icons").GetImage("CircleFilled_32x32");

        [Localizable(false)]
        public Image ActiveStepIcon { get; set; } = new OptimizerCommonResource("UI.Controls.Icons").GetImage("CircleFilledHighlight_32x32");

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Design

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
