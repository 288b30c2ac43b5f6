/*
 * Provides a reusable list picker with a header, a refresh button, a list of selectable parameter
 * items and a status area below them. SetParamListItems rebuilds one item control per
 * ParameterListItem and sets Status to NotInitialized or EmptyList. Selection is held only in the
 * item controls' IsSelected flags and is read back through SelectedItem. Clicking an item makes it
 * the sole selection and raises ListItemSelected. The refresh button raises RefreshList so the
 * owner can reload the items and call SetParamListItems again.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal class ListParamSelectionControl : UserControl
    {
        #region Properties

        [Category("Data")]
        public string ListItemType
        {
            get => listItemType;
            set
            {
                listItemType = value;
                // The header is rebuilt from a resource format string each time the singular type
                // name is assigned.
                listHeader.Text = string.Format(Resources.ListParamSelect, listItemType);
            }
        }

        [Category("Data")]
        public string ListItemTypePlural { get => listItemTypePlural; set { listItemTypePlural = value; statusControl.ListItemTypePlural = listItemTypePlural; } }

        /// <summary>
        /// Passed to each item control when SetParamListItems creates it, so a change affects only
        /// lists built afterwards.
        /// </summary>
        public Image ListIcon { get; set; } = Resources.ActionManager_16x16;

        public ParameterListStatus Status
        {
            get => statusControl.Status;
            set
            {
                statusControl.Status = value;
                // The scroll panel stays visible only while the status is NotInitialized (also the
                // status of a filled list); Loading, EmptyList and Error hide it here.
                scrollPanel.Visible = value == ParameterListStatus.NotInitialized;

            }
        }

        public object SelectedParamValue
        {
            get => SelectedItem?.ParameterValue;
            // Selects every item whose IsMatch accepts the value and clears the rest. A value that
            // no item matches, such as null, leaves nothing selected.
            set => ListItemControls.ForEach(item => item.IsSelected = item.Item.IsMatch(value));
        }

        public object SelectedParamObject
        {
            get => SelectedItem?.ParameterObject;
        }

        /// <summary>
        /// When no item is selected this is null, so SelectedParamValue and SelectedParamObject
        /// return null.
        /// </summary>
        private ParameterListItem SelectedItem => ListItemControls.FirstOrDefault(ctrl => ctrl.IsSelected)?.Item;

        /// <summary>
        /// Builds a new snapshot list on each access from the item controls currently inside the
        /// layout panel.
        /// </summary>
        private List<ParameterListItemControl> ListItemControls => parameterItemList.Controls.OfType<ParameterListItemControl>().ToList();
        #endregion

        #region Events

        public event EventHandler ListItemSelected;
        public event EventHandler RefreshList;

        #endregion

        #region Constructors

        public ListParamSelectionControl()
        {
            InitializeComponent();
            // Overwrites the "controls" value set in InitializeComponent with this control's
            // field, which stays empty until ListItemTypePlural is assigned.
            statusControl.ListItemTypePlural = listItemTypePlural;

            refreshButton.Click += (o, e) =>
            {
                // Exceptions from RefreshList handlers are tracked here instead of escaping the
                // click handler.
                try
                {
                    RefreshList?.Invoke(this, EventArgs.Empty);

                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
            refreshButton.MouseEnter += (o, e) => RefreshButtonOnHover(true);
            refreshButton.MouseLeave += (o, e) => RefreshButtonOnHover(false);

            // Applies the idle grey tint to the reload image before any hover.
            RefreshButtonOnHover(false);

            borderPanel.BackColor = DraraDex.Grey3;
            listHeader.ForeColor = DraraDex.Grey9;
            // Forwards clicks on the main layout panel as this control's own Click event.
            tableLayoutPanel.Click += (o, e) => OnClick(e);
            // AutoScroll is switched off so the horizontal scroll settings can be changed, then
            // switched back on, which leaves only vertical scrolling.
            tableLayoutPanel2.AutoScroll = false;
            tableLayoutPanel2.HorizontalScroll.Enabled = false;
            tableLayoutPanel2.HorizontalScroll.Visible = false;
            tableLayoutPanel2.HorizontalScroll.Maximum = 0;
            tableLayoutPanel2.AutoScroll = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces every existing item with a new control that is docked to the top and given an
        /// AutoSize row. Because the controls are new, the previous selection is lost, so callers
        /// restore it afterwards through SelectedParamValue.
        /// </summary>
        public void SetParamListItems(List<ParameterListItem> listItems)
        {
            // Clear existing items
            parameterItemList.Controls.Clear();

            // Add all list items
            foreach (var item in listItems)
            {
                var listItem = new ParameterListItemControl(item, ListIcon);
                listItem.Selected += ClickItemInList;
                listItem.Dock = DockStyle.Top;
                parameterItemList.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.AutoSize));
                parameterItemList.Controls.Add(listItem);
            }

            // Set status
            Status = listItems.Any() ? ParameterListStatus.NotInitialized : ParameterListStatus.EmptyList;
            // The refresh button is shown again each time the list is populated.
            refreshButton.Show();
        }

        private void RefreshButtonOnHover(bool hover)
        {
            try
            {
                var color = hover ? DraraDex.Blue4 : DraraDex.Grey5;

                // Colorize works on the current image, so each hover recolours an image that was
                // already tinted.
                refreshButton.Image = ImageManipulator.Colorize(refreshButton.Image, color);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        private void ClickItemInList(object sender, EventArgs e)
        {
            // Comparing each control to the sender by reference makes the clicked item the only
            // selected one.
            ListItemControls.ForEach(item => item.IsSelected = item == sender);
            // Raised after the selection flags are updated, so handlers that read
            // SelectedParamValue see the new item.
            ListItemSelected?.Invoke(this, EventArgs.Empty);
        }

        private string listItemType = string.Empty;
        private string listItemTypePlural = string.Empty;
        #endregion

        #region Component Designer generated code

        private Panel scrollPanel;
        private TableLayoutPanel parameterItemList;
        private TableLayoutPanel tableLayoutPanel;
        private Panel borderPanel;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private Label listHeader;
        private PictureBox refreshButton;
        private ParameterListStatusControl statusControl;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nests a header row (label and refresh button) above borderPanel, which holds scrollPanel
        /// with the item list in row 0 and statusControl in row 1. The red border colour set here
        /// is replaced with Grey3 by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ListParamSelectionControl));
            scrollPanel = new Panel();
            parameterItemList = new TableLayoutPanel();
            tableLayoutPanel = new TableLayoutPanel();
            borderPanel = new Panel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            listHeader = new Label();
            refreshButton = new PictureBox();
            statusControl = new ParameterListStatusControl();
            scrollPanel.SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            borderPanel.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)refreshButton).BeginInit();
            SuspendLayout();
            // 
            // scrollPanel
            // 
            resources.ApplyResources(scrollPanel, "scrollPanel");
            scrollPanel.BackColor = Color.White;
            scrollPanel.Controls.Add(parameterItemList);
            scrollPanel.Name = "scrollPanel";
            // 
            // parameterItemList
            // 
            resources.ApplyResources(parameterItemList, "parameterItemList");
            parameterItemList.BackColor = Color.White;
            parameterItemList.Name = "parameterItemList";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
            tableLayoutPanel.BackColor = Color.White;
            tableLayoutPanel.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel.Controls.Add(borderPanel, 0, 1);
            tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // borderPanel
            // 
            borderPanel.BackColor = Color.Red;
            borderPanel.Controls.Add(tableLayoutPanel2);
            resources.ApplyResources(borderPanel, "borderPanel");
            borderPanel.Name = "borderPanel";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.BackColor = Color.White;
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(statusControl, 0, 1);
            tableLayoutPanel2.Controls.Add(scrollPanel, 0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(listHeader, 0, 0);
            tableLayoutPanel1.Controls.Add(refreshButton, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // listHeader
            // 
            resources.ApplyResources(listHeader, "listHeader");
            listHeader.ForeColor = Color.Black;
            listHeader.Name = "listHeader";
            // 
            // refreshButton
            // 
            refreshButton.Image = Resources.Reload;
            resources.ApplyResources(refreshButton, "refreshButton");
            refreshButton.Name = "refreshButton";
            refreshButton.TabStop = false;
            // 
            // statusControl
            // 
            statusControl.BackColor = Color.White;
            statusControl.ListItemTypePlural = "controls";
            resources.ApplyResources(statusControl, "statusControl");
            statusControl.Name = "statusControl";
            statusControl.Status = ParameterListStatus.NotInitialized;
            // 
            // ListParamSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel);
            Name = "ListParamSelectionControl";
            scrollPanel.ResumeLayout(false);
            scrollPanel.PerformLayout();
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            borderPanel.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)refreshButton).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
