/*
 * Shows a borderless dialog where the user picks one AudioGroup from a searchable list.
 * PopulateList stores the groups in allSpeakers and fills the ListView. Each change to the search
 * box rebuilds the list from allSpeakers: all groups when the box is empty, otherwise those whose
 * Name contains the text, ignoring case. Pressing Return in the box or the list, or
 * double-clicking an item, stores that item's Tag in SelectedAudioGroup and sets DialogResult to
 * OK, which ends a ShowDialog call. The window has no title bar, so mouse handlers on the panel
 * and its containers let the user drag it.
 */
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace CameraAssistantExtension.Speaker.Client.Forms
{
    public class SidePanelAdvancedPicker : Form
    {
        /// <summary>
        /// Master copy of every group passed to PopulateList. Filtering and clearing rebuild the
        /// ListView from this list, so items hidden by a filter come back. A second PopulateList
        /// call appends to it rather than replacing it.
        /// </summary>
        private readonly List<AudioGroup> allSpeakers = new List<AudioGroup>();
        /// <summary>
        /// Values are positions in ListImages, matching the keys set in InitializeComponent: 0
        /// folder, 1 speaker, 2 speaker group. Reordering either side would swap the icons.
        /// </summary>
        private enum IconIndexes
        {
            Folder,
            Speaker,
            Zone,
        }
        /// <summary>
        /// Drag state: the screen cursor position and form location captured on mouse-down, plus
        /// whether a drag is in progress.
        /// </summary>
        Point cursorStartMovePosition = new Point();
        Point windowStartMoveLocation = new Point();
        bool isMouseDown = false;

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label1;
        private PictureBox pictureBox1;
        private ImageList imageList1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label SearchLabel;
        private TextBox SearchTextBox;
        private ListView SpeakerListView;
        private ImageList ListImages;
        private Telvonex.OptimizerCommon.UI.Controls.IconButton CloseButton;

        public AudioGroup SelectedAudioGroup { get; set; }

        public SidePanelAdvancedPicker()
        {
            InitializeComponent();
            ThemeControls();
            SearchTextBox.Select();
        }

        /// <summary>
        /// Tints the folder icon in place before adding items. The speaker and zone icons are
        /// tinted in ThemeControls instead.
        /// </summary>
        public void PopulateList(IEnumerable<AudioGroup> speakerList)
        {
            //renew icons
            ListImages.Images[(int)IconIndexes.Folder] = ImageManipulator.Colorize(ListImages.Images[(int)IconIndexes.Folder], AudioThemeColors.FolderYellow);

            allSpeakers.AddRange(speakerList);
            AddAudioGroupsForListView(speakerList.ToList());
        }

        private void AddAudioGroupsForListView(IEnumerable<AudioGroup> speakerList)
        {
            foreach (var audioGroup in speakerList)
            {
                var item = new ListViewItem(audioGroup.Name)
                {
                    Tag = audioGroup
                };
                // A group with exactly one speaker gets the speaker icon even if it is a Zone.
                // Otherwise a Zone gets the zone icon and any other group gets the folder icon.
                // For example, a Zone with 3 speakers gets index 2.
                if (audioGroup.SpeakerList.Count == 1)
                    item.ImageIndex = (int)IconIndexes.Speaker;
                else if (audioGroup is Zone)
                    item.ImageIndex = (int)IconIndexes.Zone;
                else
                    item.ImageIndex = (int)IconIndexes.Folder;

                // In the dark theme the text is white, matching the speaker and zone icons that
                // ThemeControls tints white.
                if (VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.DarkTheme)
                {
                    item.ForeColor = Color.White;
                }

                SpeakerListView.Items.Add(item);
            }
        }


        /// <summary>
        /// Rebuilds the full, unfiltered list from a copy of allSpeakers.
        /// </summary>
        private void ClearList()
        {
            SpeakerListView.Items.Clear();
            AddAudioGroupsForListView(new List<AudioGroup>(allSpeakers));
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        /// <summary>
        /// Lowercases both sides, so "lob" matches "Lobby Zone". Matches keep their order from
        /// allSpeakers.
        /// </summary>
        private void FilterList(string text)
        {
            SpeakerListView.Items.Clear();
            AddAudioGroupsForListView(allSpeakers.Where(s => s.Name.ToLower().Contains(text.ToLower())));
        }

        private void SearchField_TextChanged(object sender, EventArgs e)
        {
            try
            {
                switch (SearchTextBox.Text.Length)
                {
                    case 0:
                        ClearList();
                        break;
                    default:
                        FilterList(SearchTextBox.Text);
                        break;
                }
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        EnterPressed();
                        break;
                }
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SpeakerListView_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        EnterPressed();
                        break;
                }
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SpeakerControl_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Cursor.Position is in screen coordinates, unlike e.Location. This keeps the
                // offset correct whichever child control raised the event, and while the form
                // itself moves.
                cursorStartMovePosition = Cursor.Position;
                windowStartMoveLocation = Location;
                isMouseDown = true;
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SpeakerControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (isMouseDown)
                {
                    // The new location is the start location plus the cursor's displacement. For
                    // example, a form at (100,50) with the cursor moved from (400,300) to
                    // (430,280) lands at (130,30).
                    int diffX = Cursor.Position.X - cursorStartMovePosition.X;
                    int diffY = Cursor.Position.Y - cursorStartMovePosition.Y;
                    int newX = windowStartMoveLocation.X + diffX;
                    int newY = windowStartMoveLocation.Y + diffY;
                    Location = new Point(newX, newY);
                }
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SpeakerControl_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                isMouseDown = false;
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }

        private void SpeakerListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                var selectedItem = SpeakerListView.SelectedItems.Cast<ListViewItem>().FirstOrDefault();
                if (selectedItem != null)
                {
                    // Tag holds the AudioGroup set in AddAudioGroupsForListView.
                    SelectedAudioGroup = selectedItem.Tag as AudioGroup;
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }

        }

        private void ThemeControls()
        {
            // The panel is registered for platform theming, and the background colors below then
            // depend on the theme type.
            VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(panel1);

            var mainBackgroundColor = DraraDex.Grey8;
            if (VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.DarkTheme)
            {
                mainBackgroundColor = DraraDex.Grey7;

                //renew icons
                ListImages.Images[(int)IconIndexes.Speaker] = ImageManipulator.Colorize(ListImages.Images[(int)IconIndexes.Speaker], Color.White);
                ListImages.Images[(int)IconIndexes.Zone] = ImageManipulator.Colorize(ListImages.Images[(int)IconIndexes.Zone], Color.White);
            }

            // The list takes the search box's background color.
            SpeakerListView.BackColor = SearchTextBox.BackColor;
            panel1.BackColor = mainBackgroundColor;
            BackColor = mainBackgroundColor;
            // Replaces the fixed light grey that InitializeComponent gives the close button, so it
            // matches the header.
            CloseButton.BackColor = panel1.BackColor;

        }

        private void EnterPressed()
        {
            ListViewItem clickedItem = null;

            // When the filter leaves exactly one item, Return picks it even if nothing is
            // selected. Otherwise a selected item is needed; with none, nothing happens.
            if (SpeakerListView.Items.Count == 1)
                clickedItem = SpeakerListView.Items[0];
            else
                clickedItem = SpeakerListView.SelectedItems.Cast<ListViewItem>().FirstOrDefault();

            if (clickedItem != null)
            {
                SelectedAudioGroup = clickedItem.Tag as AudioGroup;
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The components container owns the two ImageLists, so disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a header row with picture, title and close button, then a search row,
        /// then the list. Sizes, text and images come from the resource file. Drag handlers are
        /// wired to the panel, the layout tables, the title label and the picture box. CloseButton
        /// has DialogResult.Cancel and is the form's CancelButton, so clicking it or pressing
        /// Escape cancels the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SidePanelAdvancedPicker));
            panel1 = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            label1 = new Label();
            pictureBox1 = new PictureBox();
            CloseButton = new Telvonex.OptimizerCommon.UI.Controls.IconButton();
            tableLayoutPanel3 = new TableLayoutPanel();
            SearchLabel = new Label();
            SearchTextBox = new TextBox();
            SpeakerListView = new ListView();
            ListImages = new ImageList(components);
            imageList1 = new ImageList(components);
            panel1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(tableLayoutPanel1);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            panel1.MouseDown += SpeakerControl_MouseDown;
            panel1.MouseMove += SpeakerControl_MouseMove;
            panel1.MouseUp += SpeakerControl_MouseUp;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 1);
            tableLayoutPanel1.Controls.Add(SpeakerListView, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.MouseDown += SpeakerControl_MouseDown;
            tableLayoutPanel1.MouseMove += SpeakerControl_MouseMove;
            tableLayoutPanel1.MouseUp += SpeakerControl_MouseUp;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(label1, 1, 0);
            tableLayoutPanel2.Controls.Add(pictureBox1, 0, 0);
            tableLayoutPanel2.Controls.Add(CloseButton, 2, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.MouseDown += SpeakerControl_MouseDown;
            tableLayoutPanel2.MouseMove += SpeakerControl_MouseMove;
            tableLayoutPanel2.MouseUp += SpeakerControl_MouseUp;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            label1.MouseDown += SpeakerControl_MouseDown;
            label1.MouseMove += SpeakerControl_MouseMove;
            label1.MouseUp += SpeakerControl_MouseUp;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            pictureBox1.MouseDown += SpeakerControl_MouseDown;
            pictureBox1.MouseMove += SpeakerControl_MouseMove;
            pictureBox1.MouseUp += SpeakerControl_MouseUp;
            // 
            // CloseButton
            // 
            CloseButton.BackColor = Color.FromArgb(229, 229, 229);
            CloseButton.Cursor = Cursors.Hand;
            CloseButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(CloseButton, "CloseButton");
            CloseButton.Name = "CloseButton";
            CloseButton.UseVisualStyleBackColor = false;
            CloseButton.Click += CloseButton_Click;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(SearchLabel, 1, 0);
            tableLayoutPanel3.Controls.Add(SearchTextBox, 2, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.MouseDown += SpeakerControl_MouseDown;
            tableLayoutPanel3.MouseMove += SpeakerControl_MouseMove;
            tableLayoutPanel3.MouseUp += SpeakerControl_MouseUp;
            // 
            // SearchLabel
            // 
            resources.ApplyResources(SearchLabel, "SearchLabel");
            SearchLabel.Name = "SearchLabel";
            // 
            // SearchTextBox
            // 
            resources.ApplyResources(SearchTextBox, "SearchTextBox");
            SearchTextBox.Name = "SearchTextBox";
            SearchTextBox.TextChanged += SearchField_TextChanged;
            SearchTextBox.KeyDown += SearchTextBox_KeyDown;
            // 
            // SpeakerListView
            // 
            SpeakerListView.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(SpeakerListView, "SpeakerListView");
            SpeakerListView.HideSelection = false;
            SpeakerListView.MultiSelect = false;
            SpeakerListView.Name = "SpeakerListView";
            SpeakerListView.SmallImageList = ListImages;
            SpeakerListView.UseCompatibleStateImageBehavior = false;
            SpeakerListView.View = View.List;
            SpeakerListView.KeyDown += SpeakerListView_KeyDown;
            SpeakerListView.MouseDoubleClick += SpeakerListView_MouseDoubleClick;
            // 
            // ListImages
            // 
            ListImages.ImageStream = (ImageListStreamer)resources.GetObject("ListImages.ImageStream");
            ListImages.TransparentColor = Color.Transparent;
            ListImages.Images.SetKeyName(0, "Folder_16x16.png");
            ListImages.Images.SetKeyName(1, "Speaker_16x16.png");
            ListImages.Images.SetKeyName(2, "SpeakerGroup_16x16.png");
            // 
            // imageList1
            // 
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "Clear_16x16.png");
            imageList1.Images.SetKeyName(1, "Optimizer_16x16.png");
            // 
            // SidePanelAdvancedPicker
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CloseButton;
            ControlBox = false;
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SidePanelAdvancedPicker";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            panel1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
        }
    }
}
