/*
 * Draws progress as a doughnut chart with a centred done/total label, backed by a three-row table
 * of Done, Error and Uninitialized values that the chart binds to. The constructor builds and
 * zeroes the table, UpdateProgress rewrites the three values and rebinds the chart, and the Load
 * handler sets the palette, ring thickness and column names before binding the table. Palette
 * colours follow the row order: done, error, remaining.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    public class CircularProgressBar : UserControl
    {
        /// <summary>
        /// Read only in the Load handler, where it is appended to the series as DoughnutRadius, so
        /// changes after loading don't alter the ring.
        /// </summary>
        public int Thickness { get; set; } = 90;

        private DataTable progressTable = null;
        private Chart progressCircle = null;
        private Label progressText = null;

        /// <summary>
        /// GUI Element that shows how many parts have been done (done/total)
        /// </summary>
        public bool DisplayText
        {
            set { progressText.Visible = value; }
        }

        /// <summary>
        /// Color pallette, 3 colors defining the color of the progress circle:
        /// -First color: color for done progress
        /// -Second color: color for error
        /// -Third color: color for remaining parts
        /// Reapply to control if changed after init
        /// </summary>
        public Color[] Palette
        {
            get { return progressCircle.PaletteCustomColors; }
            set { progressCircle.PaletteCustomColors = value; }
        }

        public void SetTextColor(Color color)
        {
            progressText.ForeColor = color;
        }

        [Localizable(false)]
        public void UpdateProgress(int done, int error, int max)
        {
            // Example: UpdateProgress(3, 1, 10) shows "3/10" and gives slices of 3, 1 and 10 - (3
            // + 1) = 6.
            if (max > 0)
            {
                progressText.Text = string.Format("{0}/{1}", done, max);
            }
            else
            {
                // If init, set this as real value, but need to avoid error when spreading it on circle
                progressText.Text = "-/-";
                // With max forced to 1, a (0, 0, 0) call gives slices 0, 0 and 1, so the ring
                // draws wholly in the remaining colour.
                max = 1;
            }

            // Rows.Find relies on the Type primary key set in the constructor, so these names must
            // match the rows added there.
            progressTable.Rows.Find("Done")["Value"] = done;
            progressTable.Rows.Find("Error")["Value"] = error;
            progressTable.Rows.Find("Uninitialized")["Value"] = max - (done + error);
            // The chart copies points from its source only when bound, so without this call the
            // new values would not be drawn.
            progressCircle.DataBind();
        }

        [Localizable(false)]
        public CircularProgressBar()
        {
            InitializeComponent();
            progressTable = new DataTable();
            var PK = new DataColumn("Type", typeof(System.String));
            progressTable.Columns.Add(PK);
            progressTable.PrimaryKey = new DataColumn[] { PK };
            progressTable.Columns.Add("Value", typeof(System.Double));
            progressTable.Rows.Add(new object[] { "Done", 0 });
            progressTable.Rows.Add(new object[] { "Error", 0 });
            progressTable.Rows.Add(new object[] { "Uninitialized", 0 });
            // The label stays hidden until DisplayText is set to true.
            progressText.Visible = false;
            UpdateProgress(0, 0, 0);
        }

        [Localizable(false)]
        public void CircularProgressBar_Load(object sender, EventArgs args)
        {
            try
            {
                progressCircle.Palette = ChartColorPalette.None;
                // An empty custom palette means none was set before loading, so green, red and
                // grey are used for done, error and remaining.
                if (this.Palette.Length == 0)
                {
                    Palette = new Color[] { DraraDex.Green, DraraDex.Red, DraraDex.Grey2 };
                }
                // Replaces the designer's member names with the table's real column names.
                this.progressCircle.Series[0].XValueMember = "Type";
                this.progressCircle.Series[0].YValueMembers = "Value";
                this.progressCircle.Series[0].CustomProperties += string.Format(",DoughnutRadius={0}", Thickness);
                this.progressCircle.DataSource = progressTable;
                this.progressCircle.DataBind();
            }
            catch (Exception ex)
            {
                // Setup failures are reported to the tracker and swallowed, so the form still
                // loads with an unbound chart.
                Tracker.Instance.TrackException(ex);
            }
        }


        #region Component designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.progressCircle = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.progressText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.progressCircle)).BeginInit();
            this.SuspendLayout();
            // 
            // progressCircle
            // 
            chartArea1.AxisX.TitleForeColor = System.Drawing.Color.DimGray;
            chartArea1.AxisY.TitleForeColor = System.Drawing.Color.Maroon;
            chartArea1.Name = "ChartArea1";
            this.progressCircle.ChartAreas.Add(chartArea1);
            this.progressCircle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressCircle.Location = new System.Drawing.Point(0, 0);
            this.progressCircle.Name = "progressCircle";
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Doughnut;
            series1.CustomProperties = "PieStartAngle=270, PieLabelStyle=Disabled";
            series1.IsVisibleInLegend = false;
            series1.Name = "progressData";
            series1.XValueMember = "progressType";
            series1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.String;
            series1.YValueMembers = "progressValue";
            series1.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double;
            this.progressCircle.Series.Add(series1);
            this.progressCircle.Size = new System.Drawing.Size(150, 150);
            this.progressCircle.TabIndex = 0;
            this.progressCircle.Text = "chart1";
            // 
            // progressText
            // 
            this.progressText.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progressText.Location = new System.Drawing.Point(51, 64);
            this.progressText.Margin = new System.Windows.Forms.Padding(0);
            this.progressText.Name = "progressText";
            this.progressText.Size = new System.Drawing.Size(48, 23);
            this.progressText.TabIndex = 1;
            this.progressText.Text = "999/999";
            this.progressText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CircularProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressText);
            this.Controls.Add(this.progressCircle);
            this.Name = "CircularProgressBar";
            this.Load += new System.EventHandler(this.CircularProgressBar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.progressCircle)).EndInit();
            this.ResumeLayout(false);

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

        #endregion
    }
}
