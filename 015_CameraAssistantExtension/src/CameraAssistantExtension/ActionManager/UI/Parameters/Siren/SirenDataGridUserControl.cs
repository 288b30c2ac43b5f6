/*
 * Shows the siren and light settings of one named profile as a read-only grid, with one row per
 * device. ProfilesFqid must be set first. UpdateData then finds the group whose key matches the
 * profile name, looks up each device's display name among the given items, and builds a
 * SirenDataTable row for each device. It binds those rows to the grid and then configures the
 * columns that binding created. Each row also carries its tooltip text in columns that are hidden.
 * CellFormatting copies that text onto the visible Device, Light and Siren cells. Load applies the
 * theme and font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Actions.Siren;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.ListManagement.UI;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.Siren
{
    public partial class SirenDataGridUserControl : UserControl
    {
        internal SirenDataGridUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each group's key is a profile name, and its elements are the device and profile pairs
        /// that UpdateData turns into rows.
        /// </summary>
        internal List<IGrouping<string, CameraAssistantExtension.ActionManager.Siren.DeviceProfile>> ProfilesFqid { private get; set; }

        [Localizable(false)]
        internal void UpdateData(string profileName, List<Item> devices)
        {
            try
            {
                // When either input is missing, the method returns and the grid keeps whatever it
                // showed before.
                if (devices == null || ProfilesFqid == null)
                {
                    return;
                }
                // Find returns null when no key matches. The foreach then throws, the catch logs
                // the exception, and the grid keeps its previous data.
                var profileGroup = ProfilesFqid.Find(p => p.Key == profileName);
                List<SirenDataTable> profiles = new List<SirenDataTable>();

                foreach (CameraAssistantExtension.ActionManager.Siren.DeviceProfile pf in profileGroup)
                {
                    var p = pf.Profile;
                    // First throws when no item has the device's ObjectId, and that exception is
                    // caught and logged in the same way.
                    var deviceName = devices.First(d => d.FQID.ObjectId == pf.Device.ObjectId).Name;
                    // The name is cut at the first " - Output", so "Siren A - Output 1" becomes
                    // "Siren A". A name without that text is kept whole.
                    int index = deviceName.IndexOf(" - Output", StringComparison.Ordinal);

                    if (index != -1)
                    {
                        deviceName = deviceName.Remove(index);
                    }

                    profiles.Add(CreateDataTableRow(p, deviceName));
                }

                // Binding creates one column for each public property of SirenDataTable, named
                // after the property. ConfigureDataGridView needs those columns, so it has to run
                // after this line.
                dataGrid.DataSource = profiles;

                ConfigureDataGridView();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        internal void Clear()
        {
            // Unbinding empties the grid; the next UpdateData rebinds it and configures the
            // columns again.
            dataGrid.DataSource = null;
        }

        private void ConfigureDataGridView()
        {
            // The weights add up to 500, so Device takes 200/500 = 40% of the width, Light and
            // Siren take 22% each, and each priority column takes 8%.
            dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGrid.Columns["DeviceTooltip"].Visible = false;
            dataGrid.Columns["SirenTooltip"].Visible = false;
            dataGrid.Columns["LightTooltip"].Visible = false;

            dataGrid.Columns["Device"].FillWeight = 200;
            dataGrid.Columns["Light"].FillWeight = 110;
            dataGrid.Columns["Priority"].FillWeight = 40;
            dataGrid.Columns["Siren"].FillWeight = 110;
            dataGrid.Columns["Priority2"].FillWeight = 40;
        }

        private SirenDataTable CreateDataTableRow(Profile p, string deviceName)
        {
            // A null profile or a missing Siren or Light section gives a null pattern, so that
            // cell keeps its "-" placeholder.
            var siren = p?.Siren?.Pattern;
            var sirenIntensity = p?.Siren?.Intensity.ToString();
            // Both durations show the continuous text unless the profile supplies a Duration
            // object.
            var sirenDuration = Resources.DurationContinuous;
            var light = p?.Light?.Pattern;
            var lightIntensity = p?.Light?.Intensity.ToString();
            var lightDuration = Resources.DurationContinuous;

            var otherSiren = "-";
            var otherLight = "-";
            var otherLightColors = "-";

            if (!string.IsNullOrEmpty(siren))
            {
                // For example, pattern "Pulse" with intensity 5 gives the cell "Pulse, 5".
                otherSiren = siren + ", " + sirenIntensity;
                if (p.Siren?.Duration != null)
                {
                    sirenDuration = p.Siren.Duration.Value + " " + p.Siren.Duration.Unit;
                }
            }

            if (!string.IsNullOrEmpty(light))
            {
                if (p.Light?.Colors != null && p.Light?.Colors.Count > 0)
                {
                    // Red and Blue give "Red|Blue". With no colours the text stays "-", so the
                    // cell reads like "Strobe, 3, -".
                    otherLightColors = string.Join("|", p.Light.Colors);
                }

                otherLight = light + ", " + lightIntensity + ", " + otherLightColors;

                if (p.Light?.Duration != null)
                {
                    lightDuration = p.Light.Duration.Value + " " + p.Light.Duration.Unit;
                }
            }

            SirenDataTable profile = new SirenDataTable
            {
                Device = deviceName,
                DeviceTooltip = string.Format(Resources.SirenTableDeviceTooltip, deviceName, p?.Name, p?.Description),
                Light = otherLight,
                LightTooltip = Resources.SirenIntensity + ": " + lightIntensity + Environment.NewLine
                                                           + Resources.SirenPattern + ": " + light + Environment.NewLine
                                                           + Resources.SirenSpeed + ": " + p?.Light?.Speed + Environment.NewLine
                                                           + Resources.SirenDuration + ": " + lightDuration + Environment.NewLine
                                                           + Resources.SirenColor + ": " + otherLightColors,
                Priority = p?.Light?.Priority.ToString() ?? "-",
                Siren = otherSiren,
                SirenTooltip = Resources.SirenIntensity + ": " + sirenIntensity + Environment.NewLine
                                                        + Resources.SirenPattern + ": " + siren + Environment.NewLine
                                                        + Resources.SirenDuration + ": " + sirenDuration,
                Priority2 = p?.Siren?.Priority.ToString() ?? "-"
            };

            return profile;
        }
        private void SirenDataGridUserControl_Load(object sender, EventArgs e)
        {
            try
            {
                var theme = new Telvonex.OptimizerCommon.UI.Theme
                {
                    SelectedBackColor = DraraDex.Grey3,
                    ForeColor = Color.Black,
                    SelectedForeColor = Color.Black,
                    BorderColor = DraraDex.Grey2
                };

                dataGrid.Font = new Font("Segoe UI", 8);

                var helper = new DataGridViewHelper();
                // The field is passed by ref, so the helper can replace the grid reference itself
                // and not only change its properties.
                helper.ApplyStyles(ref dataGrid, theme, false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// This handler runs each time a cell is formatted for display. It copies the text from the
        /// matching hidden tooltip column onto the visible cell. Device cells always get a tooltip,
        /// while Light and Siren cells get one only when they hold more than the "-" placeholder.
        /// </summary>
        private void DataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == dataGrid.Columns["Device"].Index && e.Value != null)
                {
                    dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = dataGrid.Rows[e.RowIndex].Cells["DeviceTooltip"].Value.ToString();
                }
                else if (e.ColumnIndex == dataGrid.Columns["Light"].Index && e.Value != null)
                {
                    // The "-" placeholder means the profile has no light section, so this cell
                    // gets no tooltip.
                    if (!dataGrid.Rows[e.RowIndex].Cells["Light"].Value.Equals("-"))
                    {
                        dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = dataGrid.Rows[e.RowIndex].Cells["LightTooltip"].Value.ToString();
                    }
                }
                else if (e.ColumnIndex == dataGrid.Columns["Siren"].Index && e.Value != null)
                {
                    if (!dataGrid.Rows[e.RowIndex].Cells["Siren"].Value.Equals("-"))
                    {
                        dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = dataGrid.Rows[e.RowIndex].Cells["SirenTooltip"].Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }

    /// <summary>
    /// This is the row model for the grid: each public property becomes a column, and the three
    /// tooltip properties become columns that ConfigureDataGridView hides.
    /// </summary>
    public class SirenDataTable
    {
        public string Device { get; set; }
        public string DeviceTooltip { get; set; }
        public string Light { get; set; }
        public string LightTooltip { get; set; }
        /// <summary>
        /// DisplayName changes only the header text; the column's Name stays "Priority", and that
        /// is the name the code looks up.
        /// </summary>
        [DisplayName("Light priority")]
        public string Priority { get; set; }
        public string Siren { get; set; }
        public string SirenTooltip { get; set; }
        [DisplayName("Siren priority")]
        public string Priority2 { get; set; }
    }
}
