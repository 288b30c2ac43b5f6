using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telvonex.Reporting.Reports
{
    partial class CreateVideoSearchReportWizard
    {
        private IContainer components;
        private Button cancelButton;
        private Button createAndNextButton;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel2;
        private LinkLabel reportDestinationLinkLabel;
        private TextBox notesTextBox;
        private TextBox reportNameTextBox;
        private Label label3;
        private Label label2;
        private Label label1;
        private Label label4;
        private Panel panel3;
        private Label videoSearchItemTitle;
        private Label cameraNameLabel;
        private Label timestampLabel;
        private SnapshotSelector snapshotSelector;
        private Panel verticalDivider;
        private Label label5;
        private Label label6;
        private ComboBox stepSizeComboBox;
        private ToolTip reportDestinationToolTip;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                snapshotSelector?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateVideoSearchReportWizard));
            cancelButton = new Button();
            createAndNextButton = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            flowLayoutPanel1 = new FlowLayoutPanel();
            label5 = new Label();
            panel2 = new Panel();
            label4 = new Label();
            reportDestinationLinkLabel = new LinkLabel();
            notesTextBox = new TextBox();
            reportNameTextBox = new TextBox();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            panel3 = new Panel();
            label6 = new Label();
            stepSizeComboBox = new ComboBox();
            snapshotSelector = new SnapshotSelector();
            cameraNameLabel = new Label();
            timestampLabel = new Label();
            videoSearchItemTitle = new Label();
            verticalDivider = new Panel();
            reportDestinationToolTip = new ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();

            cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(createAndNextButton, "createAndNextButton");
            createAndNextButton.Name = "createAndNextButton";
            createAndNextButton.UseVisualStyleBackColor = true;
            createAndNextButton.Click += CreateAndNextButton_Click;

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 3, 1);
            tableLayoutPanel1.Controls.Add(panel2, 0, 0);
            tableLayoutPanel1.Controls.Add(panel3, 2, 0);
            tableLayoutPanel1.Controls.Add(verticalDivider, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Controls.Add(cancelButton);
            flowLayoutPanel1.Controls.Add(createAndNextButton);
            flowLayoutPanel1.Controls.Add(label5);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // panel2
            // 
            panel2.Controls.Add(label4);
            panel2.Controls.Add(reportDestinationLinkLabel);
            panel2.Controls.Add(notesTextBox);
            panel2.Controls.Add(reportNameTextBox);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(label2);
            panel2.Controls.Add(label1);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // reportDestinationLinkLabel
            // 
            reportDestinationLinkLabel.ActiveLinkColor = System.Drawing.Color.Gray;
            resources.ApplyResources(reportDestinationLinkLabel, "reportDestinationLinkLabel");
            reportDestinationLinkLabel.AutoEllipsis = true;
            reportDestinationLinkLabel.LinkBehavior = LinkBehavior.AlwaysUnderline;
            reportDestinationLinkLabel.Name = "reportDestinationLinkLabel";
            reportDestinationLinkLabel.TabStop = true;
            reportDestinationLinkLabel.LinkClicked += ReportDestinationLinkLabel_LinkClicked;
            // 
            // notesTextBox
            // 
            resources.ApplyResources(notesTextBox, "notesTextBox");
            notesTextBox.Name = "notesTextBox";
            // 
            // reportNameTextBox
            // 
            resources.ApplyResources(reportNameTextBox, "reportNameTextBox");
            reportNameTextBox.Name = "reportNameTextBox";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // panel3
            // 
            panel3.Controls.Add(label6);
            panel3.Controls.Add(stepSizeComboBox);
            panel3.Controls.Add(snapshotSelector);
            panel3.Controls.Add(cameraNameLabel);
            panel3.Controls.Add(timestampLabel);
            panel3.Controls.Add(videoSearchItemTitle);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // stepSizeComboBox
            // 
            resources.ApplyResources(stepSizeComboBox, "stepSizeComboBox");
            stepSizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            stepSizeComboBox.FormattingEnabled = true;
            stepSizeComboBox.Name = "stepSizeComboBox";
            stepSizeComboBox.SelectedIndexChanged += StepSizeComboBox_SelectedIndexChanged;
            // 
            // snapshotSelector
            // 
            resources.ApplyResources(snapshotSelector, "snapshotSelector");
            snapshotSelector.BackColor = System.Drawing.SystemColors.ControlDark;
            snapshotSelector.Camera = null;
            snapshotSelector.IsSingleSelection = true;
            snapshotSelector.MinStepSizeMs = 200D;
            snapshotSelector.Name = "snapshotSelector";
            snapshotSelector.SelectedIndices = (System.Collections.Generic.List<int>)resources.GetObject("snapshotSelector.SelectedIndices");
            snapshotSelector.SnapshotCount = 9;
            snapshotSelector.Timestamp = new System.DateTime(((long)(0)));
            // 
            // cameraNameLabel
            // 
            resources.ApplyResources(cameraNameLabel, "cameraNameLabel");
            cameraNameLabel.Name = "cameraNameLabel";
            // 
            // timestampLabel
            // 
            resources.ApplyResources(timestampLabel, "timestampLabel");
            timestampLabel.Name = "timestampLabel";
            // 
            // videoSearchItemTitle
            // 
            resources.ApplyResources(videoSearchItemTitle, "videoSearchItemTitle");
            videoSearchItemTitle.Name = "videoSearchItemTitle";
            // 
            // verticalDivider
            // 
            verticalDivider.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(verticalDivider, "verticalDivider");
            verticalDivider.Name = "verticalDivider";
            tableLayoutPanel1.SetRowSpan(verticalDivider, 2);
            // 
            // CreateVideoSearchReportWizard
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(tableLayoutPanel1);
            MinimizeBox = false;
            Name = "CreateVideoSearchReportWizard";
            Load += CreateVideoSearchReportWizard_Load;
            tableLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}
