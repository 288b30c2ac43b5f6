/*
 * Draws a doughnut-chart progress ring split into done, error and remaining counts, with an
 * optional centred "done/max" label. The constructor builds a three-row table keyed by type.
 * UpdateProgress writes the counts into it and rebinds. The Load handler attaches the table to the
 * chart and applies the colors and ring thickness, so Thickness must be set before Load.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CameraAssistantExtension.PasswordManagement.Forms
{
    public class CircularProgressBar : UserControl
    {
        private DataTable progressTable;
        private Chart progressCircle;
        private Label progressText;
        private IContainer components = null;

        public CircularProgressBar()
        {
            InitializeComponent();

            //Prep values table
            progressTable = new DataTable();
            DataColumn typeColumn = new DataColumn("Type", typeof(string));
            progressTable.Columns.Add(typeColumn);
            // The primary key lets UpdateProgress reach each row with Rows.Find by its type name.
            progressTable.PrimaryKey = new DataColumn[] { typeColumn };
            progressTable.Columns.Add("Value", typeof(double));

            progressTable.Rows.Add(new object[] { "Done", 0 });
            progressTable.Rows.Add(new object[] { "Error", 0 });
            progressTable.Rows.Add(new object[] { "Uninitialized", 0 });

            progressText.Visible = false;

            // Starts with "-/-" and a ring that is wholly Uninitialized.
            UpdateProgress(0, 0, 0);
        }
        /// <summary>
        /// Read only once, when Load appends it as DoughnutRadius, so a later change has no effect.
        /// </summary>
        public int Thickness { get; set; } = 90;

        public bool DisplayText
        {
            set { progressText.Visible = value; }
        }
        public Color[] Palette
        {
            get { return progressCircle.PaletteCustomColors; }
            set { progressCircle.PaletteCustomColors = value; }
        }

        public void SetTextColor(Color color)
        {
            progressText.ForeColor = color;
        }

        /// <summary>
        /// Segment sizes are raw counts, which the doughnut turns into shares of the ring. Example:
        /// done 3, error 1, max 10 shows "3/10" and leaves 6 uninitialized. With max 0 or less the
        /// text is "-/-" and max becomes 1, so with no done items or errors the ring is one full
        /// Uninitialized segment.
        /// </summary>
        public void UpdateProgress(int done, int error, int max)
        {
            if (max > 0)
            {
                progressText.Text = string.Format("{0}/{1}", done, max);
            }
            else
            {
                // max maybe not be initialized
                progressText.Text = "-/-";
                max = 1;
            }

            progressTable.Rows.Find("Done")["Value"] = done;
            progressTable.Rows.Find("Error")["Value"] = error;
            progressTable.Rows.Find("Uninitialized")["Value"] = max - (done + error);

            progressCircle.DataBind();
        }

        #region "Designer"
        public void CircularProgressBar_Load(object sender, EventArgs args)
        {
            try
            {
                progressCircle.Palette = ChartColorPalette.None;

                // The default three colors apply only when no palette was given beforehand.
                if (Palette.Length == 0)
                {
                    Palette = new Color[] { DraraDex.Green, DraraDex.Red, DraraDex.Grey2 };
                }

                // Replaces the designer's member names so binding reads the table's Type and Value
                // columns.
                progressCircle.Series[0].XValueMember = "Type";
                progressCircle.Series[0].YValueMembers = "Value";
                // Appends to the designer's custom property string rather than replacing it.
                progressCircle.Series[0].CustomProperties += string.Format(",DoughnutRadius={0}", Thickness);

                progressCircle.DataSource = progressTable;
                progressCircle.DataBind();
            }
            catch (Exception e)
            {
                // Failures are tracked and swallowed, so the control still shows with whatever
                // setup had been applied.
                Tracker.Instance.TrackException(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ChartArea chartArea = new ChartArea();
            Series progressSeries = new Series();
            progressCircle = new Chart();
            progressText = new Label();
            ((ISupportInitialize)progressCircle).BeginInit();
            SuspendLayout();

            chartArea.AxisX.TitleForeColor = Color.DimGray;
            chartArea.AxisY.TitleForeColor = Color.Maroon;
            chartArea.Name = "ChartArea1";
            progressCircle.ChartAreas.Add(chartArea);
            progressCircle.Dock = DockStyle.Fill;
            progressCircle.Location = new Point(0, 0);
            progressCircle.Name = "progressCircle";
            progressSeries.ChartArea = "ChartArea1";
            progressSeries.ChartType = SeriesChartType.Doughnut;
            progressSeries.CustomProperties = "PieStartAngle=270, PieLabelStyle=Disabled";
            progressSeries.IsVisibleInLegend = false;
            progressSeries.Name = "progressData";
            progressSeries.XValueMember = "progressType";
            progressSeries.XValueType = ChartValueType.String;
            progressSeries.YValueMembers = "progressValue";
            progressSeries.YValueType = ChartValueType.Double;
            progressCircle.Series.Add(progressSeries);
            progressCircle.Size = new Size(150, 150);
            progressCircle.TabIndex = 0;
            progressCircle.Text = "chart1";

            progressText.Anchor = AnchorStyles.None;
            progressText.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            progressText.Location = new Point(51, 64);
            progressText.Margin = new Padding(0);
            progressText.Name = "progressText";
            progressText.Size = new Size(48, 23);
            progressText.TabIndex = 1;
            progressText.Text = "999/999";
            progressText.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(progressText);
            Controls.Add(progressCircle);
            Name = "CircularProgressBar";
            Load += new EventHandler(CircularProgressBar_Load);
            ((ISupportInitialize)progressCircle).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
