/*
 * A single form row that lays out a parameter label, a parameter text box, a unit label, a unit
 * text box and a numeric label in columns 0 to 4 of one table panel. It has no behavior of its
 * own: the constructor only builds the controls, and their text, sizes and placement come from the
 * resource file. The controls are private, and no member exposes them.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class OscParameterListItem : UserControl
    {
        public OscParameterListItem()
        {
            InitializeComponent();
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OscParameterListItem));
            this.parameterListItemTable = new TableLayoutPanel();
            this.unitInput = new TextBox();
            this.parameterText = new Label();
            this.parameterInput = new TextBox();
            this.unitText = new Label();
            this.numericText = new Label();
            this.parameterListItemTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // parameterListItemTable
            // 
            resources.ApplyResources(this.parameterListItemTable, "parameterListItemTable");
            this.parameterListItemTable.Controls.Add(this.unitInput, 3, 0);
            this.parameterListItemTable.Controls.Add(this.parameterText, 0, 0);
            this.parameterListItemTable.Controls.Add(this.parameterInput, 1, 0);
            this.parameterListItemTable.Controls.Add(this.unitText, 2, 0);
            this.parameterListItemTable.Controls.Add(this.numericText, 4, 0);
            this.parameterListItemTable.Name = "parameterListItemTable";
            // 
            // unitInput
            // 
            resources.ApplyResources(this.unitInput, "unitInput");
            this.unitInput.Name = "unitInput";
            // 
            // parameterText
            // 
            resources.ApplyResources(this.parameterText, "parameterText");
            this.parameterText.Name = "parameterText";
            // 
            // parameterInput
            // 
            resources.ApplyResources(this.parameterInput, "parameterInput");
            this.parameterInput.Name = "parameterInput";
            // 
            // unitText
            // 
            resources.ApplyResources(this.unitText, "unitText");
            this.unitText.Name = "unitText";
            // 
            // numericText
            // 
            resources.ApplyResources(this.numericText, "numericText");
            this.numericText.Name = "numericText";

            // 
            // OscParameterListItem
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.parameterListItemTable);
            this.Name = "OscParameterListItem";
            this.parameterListItemTable.ResumeLayout(false);
            this.parameterListItemTable.PerformLayout();
            this.ResumeLayout(false);
        }

        private TableLayoutPanel parameterListItemTable;
        private TextBox unitInput;
        private Label parameterText;
        private TextBox parameterInput;
        private Label unitText;
        private Label numericText;
        private IContainer components = null;

        #endregion
    }
}
