/*
 * A clickable row for one library feature in a list of OSCs, showing its name and one of three
 * icons: delete, hidden or lock. Clicks on the name or lock raise FeatureSelect, the delete icon
 * asks for confirmation before raising FeatureDelete, and the hidden icon flips the feature's
 * Visible flag and then raises FeatureVisibilityChanged. Selection is set from outside through
 * IsSelected. Each repaint runs through UpdateColorsAndIcons, which also picks the shown icon from
 * the feature's Editable and Visible flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.OperatorControls.Services.Library;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class OscLibraryListItem : UserControl
    {
        /// <summary>
        /// Raised only when a row that is not yet selected is clicked; the row doesn't mark itself
        /// selected, so a listener must set IsSelected.
        /// </summary>
        public event EventHandler FeatureSelect;
        /// <summary>
        /// Raised only after the user answers Yes; the row doesn't remove itself from any list.
        /// </summary>
        public event EventHandler FeatureDelete;
        public event EventHandler FeatureVisibilityChanged;

        private bool isSelected;
        private LibraryFeature libraryFeature;

        /// <summary>
        /// OSC Library List item used to show each feature in list of OSCs
        /// </summary>
        /// <param name="feature">LibraryFeature to show in list item</param>
        public OscLibraryListItem(LibraryFeature feature)
        {
            InitializeComponent();

            // Goes through the setter so the label text is filled before the first paint; a null
            // feature throws here because the setter reads its Feature.
            LibraryFeature = feature;

            nameLabel.Click += OscClick;
            deleteOsc.Click += DeleteOscOnClick;
            visibility.Click += ToggleVisibility;
            locked.Click += OscClick;

            // Hovering the name or lock tints the whole row's background, while hovering the
            // delete or hidden icon below only recolors the icons.
            nameLabel.MouseEnter += (o, e) => { UpdateColorsAndIcons(true); };
            nameLabel.MouseLeave += (System.Object o, System.EventArgs e) => { this.UpdateColorsAndIcons(false); };

            locked.MouseEnter += (o, e) => { UpdateColorsAndIcons(true); };
            locked.MouseLeave += (System.Object o, System.EventArgs e) => { this.UpdateColorsAndIcons(false); };

            deleteOsc.MouseEnter += (o, e) => { UpdateIcons(true); };
            deleteOsc.MouseLeave += (System.Object o, System.EventArgs e) => { this.UpdateIcons(false); };

            visibility.MouseEnter += (o, e) => { UpdateIcons(true); };
            visibility.MouseLeave += (System.Object o, System.EventArgs e) => { this.UpdateIcons(false); };

            // Paints the initial unhovered state and sets which icon is shown.
            UpdateColorsAndIcons(false);
        }

        public LibraryFeature LibraryFeature
        {
            get => libraryFeature;
            set
            {
                libraryFeature = value;
                // Only the label is refreshed here; which icon shows follows the new feature's
                // flags on the next UpdateIcons call.
                nameLabel.Text = libraryFeature.Feature.NiceName;
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // Repaints with hover off even if the mouse is over the row, so a deselected row
                // turns white rather than Grey3.
                UpdateColorsAndIcons(false);
            }
        }

        /// <summary>
        /// Updates the icon Colors based on hover state
        /// </summary>
        /// <param name="hover">Highlight if hovering</param>
        private void UpdateIcons(bool hover)
        {
            UpdateIconColor(deleteOsc, hover, DraraDex.Red, DraraDex.Red);
            UpdateIconColor(visibility, hover, DraraDex.Blue4, DraraDex.Grey3);
            UpdateIconColor(locked, hover);
            // Exactly one icon is shown: delete for editable features, the hidden icon for
            // non-editable hidden ones, and the lock for non-editable visible ones.
            deleteOsc.Visible = LibraryFeature.Editable;
            visibility.Visible = (!LibraryFeature.Editable && !LibraryFeature.Visible);
            locked.Visible = (!LibraryFeature.Editable && LibraryFeature.Visible);
        }

        private void UpdateIconColor(PictureBox icon, bool hover, Color hoverColor = default(Color), Color hoverSelectedColor = default(Color))
        {
            var defaultColor = DraraDex.Grey7;
            var defaultSelectedColor = Color.White;

            // default(Color) marks an omitted argument, so a missing hover color falls back to
            // Grey7 and a missing selected-hover color to white.
            if (hoverColor == default(Color))
                hoverColor = defaultColor;

            if (hoverSelectedColor == default(Color))
                hoverSelectedColor = defaultSelectedColor;

            // Picks one of four colors; e.g. hovering the delete icon on an unselected row gives
            // Red, while the lock, called with no hover colors, stays Grey7 whether hovered or
            // not, or white when selected.
            var color = hover ? IsSelected ? hoverSelectedColor : hoverColor : IsSelected ? defaultSelectedColor : defaultColor;

            // Recolors the icon from whatever image it currently holds.
            icon.Image = ImageManipulator.Colorize(icon.Image, color);
        }

        private void UpdateColorsAndIcons(bool hover)
        {
            try
            {
                // Selected rows draw white text on Blue4; other rows draw black text on Grey3
                // while hovered and on white otherwise.
                this.ForeColor = isSelected ? Color.White : Color.Black;
                this.BackColor = isSelected ? DraraDex.Blue4 : hover ? DraraDex.Grey3 : Color.White;
                // Icons are refreshed with hover off even when the row itself is hovered.
                UpdateIcons(false);
            }
            catch (Exception e) { Tracker.Instance.TrackException(e); }
        }


        /// <summary>
        /// Prompts the user about removing this library item and fires an event if confirmed.
        /// </summary>
        private void DeleteOscOnClick(object sender, EventArgs e)
        {
            try
            {
                // Caption and question text come from the resource strings.
                DialogResult result = MessageBox.Show(Properties.Resources.OpCtrlsDeleteMessage, Properties.Resources.OpCtrlsDeleteCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    FeatureDelete?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void OscClick(object sender, EventArgs args)
        {
            try
            {
                if (!IsSelected)
                    FeatureSelect?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void ToggleVisibility(object sender, EventArgs e)
        {
            try
            {
                // Flips the flag on the shared LibraryFeature object and swaps the icons before
                // raising the event, so listeners see the new flag.
                LibraryFeature.Visible = !LibraryFeature.Visible;
                UpdateIcons(false);
                FeatureVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        /// <summary>
        /// Builds one table panel holding the three icons and the name label, with sizes and
        /// positions from the control's resource file and the starting icon images from Resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OscLibraryListItem));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.locked = new PictureBox();
            this.visibility = new PictureBox();
            this.deleteOsc = new PictureBox();
            this.nameLabel = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.locked)).BeginInit();
            ((ISupportInitialize)(this.visibility)).BeginInit();
            ((ISupportInitialize)(this.deleteOsc)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.locked, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.visibility, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.deleteOsc, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.nameLabel, 3, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // locked
            // 
            resources.ApplyResources(this.locked, "locked");
            this.locked.Image = Resources.Lock_16x16;
            this.locked.Name = "locked";
            this.locked.TabStop = false;
            // 
            // visibility
            // 
            resources.ApplyResources(this.visibility, "visibility");
            this.visibility.Image = Resources.Hidden_18x16;
            this.visibility.Name = "visibility";
            this.visibility.TabStop = false;
            // 
            // deleteOsc
            // 
            resources.ApplyResources(this.deleteOsc, "deleteOsc");
            this.deleteOsc.Image = Resources.Delete_14x17;
            this.deleteOsc.Name = "deleteOsc";
            this.deleteOsc.TabStop = false;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoEllipsis = true;
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.UseCompatibleTextRendering = true;
            // 
            // OscLibraryListItem
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Cursor = Cursors.Hand;
            this.Name = "OscLibraryListItem";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.locked)).EndInit();
            ((ISupportInitialize)(this.visibility)).EndInit();
            ((ISupportInitialize)(this.deleteOsc)).EndInit();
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

        private TableLayoutPanel tableLayoutPanel1;
        private Label nameLabel;
        private PictureBox visibility;
        private PictureBox deleteOsc;
        private PictureBox locked;
        private IContainer components = null;
    }
}
