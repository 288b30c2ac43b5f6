/*
 * Shows the cameras of one active audio group in an owner-drawn multi-select list, and lets the
 * user add cameras through a picker dialog and remove them through a context menu. SetAudioGroup
 * must be called before adding, populating or removing, since those steps all read
 * activeAudioGroup. A camera added to a zone is also copied into the same-named zone, with the
 * same leader, in the zone's folder group and each ancestor group. Camera IDs that
 * Configuration.Instance no longer resolves are pruned from the group before the list is rebuilt
 * or a camera is added.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
namespace CameraAssistantExtension.Speaker.Legacy.CameraList
{
    internal class CameraListBoxControl : UserControl
    {
        private AudioGroup activeAudioGroup;
        private ListBox cameraListBox;
        private ContextMenuStrip cameraContextMenu;
        private ToolStripMenuItem removeCamerasToolStripMenuItem;
        /// <summary>
        /// Bound as the ListBox DataSource, so adding to or removing from this list updates the
        /// display.
        /// </summary>
        private BindingList<ListBoxCamera> listBoxCameras = new BindingList<ListBoxCamera>();
        private IContainer components = null;
        public CameraListBoxControl()
        {
            InitializeComponent();
            cameraListBox.DataSource = listBoxCameras;
        }

        /// <summary>
        /// Raised with a boxed bool as the sender: true when at least one camera is selected.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Returns true whenever the dialog ends with OK, even if every chosen camera was already
        /// present and nothing was added.
        /// </summary>
        public bool OpenCameraPickerDialog(AudioConfiguration audioConfiguration)
        {
            CameraPickerForm form = new CameraPickerForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                foreach (Item camera in form.CamerasSelected)
                {
                    // A duplicate is reported and skipped, so a camera appears at most once in the
                    // group's list.
                    if (activeAudioGroup.CameraList.Contains(camera.FQID))
                    {
                        // The camera is already added to the audiogroup, Just show a message.
                        MessageBox.Show(
                            this,
                            string.Format(Properties.Resources.AlreadyAddedMessage, camera.Name),
                            Properties.Resources.AlreadyAddedCaption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        continue;
                    }
                    RemoveDeletedCameras(audioConfiguration, this.activeAudioGroup);
                    activeAudioGroup.CameraList.Add(camera.FQID);

                    if (activeAudioGroup is Zone zone)
                    {
                        // The list starts with the group mapped to the zone's parent folder and
                        // then climbs through ancestor groups; see GetAllParentAudioGroups.
                        List<AudioGroup> parents = GetAllParentAudioGroups(
                            audioConfiguration.FolderToAudioGroupMap[zone.Parent],
                            audioConfiguration);


                        foreach (AudioGroup parent in parents)
                        {
                            foreach (Zone parentZone in parent.ZoneList)
                            {
                                // Matching zones in ancestor groups are found by name and leader
                                // object ID, not by IdGuid as in RemoveDeletedCameras.
                                if (parentZone.Name == zone.Name &&
                                    parentZone.Leader.ObjectId == zone.Leader.ObjectId)
                                {
                                    if (!parentZone.CameraList.Contains(camera.FQID))
                                    {
                                        parentZone.CameraList.Add(camera.FQID);
                                        RemoveDeletedCameras(audioConfiguration, parentZone);
                                    }

                                }
                            }

                        }

                    }
                    // Runs once per added camera, so the list is rebuilt after each addition.
                    PopulateListBox(audioConfiguration);
                }

                return true;
            }
            return false;
        }

        public void PopulateListBox(AudioConfiguration audioConfiguration)
        {
            // The displayed list is rebuilt from scratch from the group's camera IDs.
            listBoxCameras.Clear();
            RemoveDeletedCameras(audioConfiguration, this.activeAudioGroup);
            // Iterates over a copy so the group's list is not read while it may change.
            List<FQID> cameras = new List<FQID>(this.activeAudioGroup.CameraList);
            cameras.ForEach(fqid =>
            {
                Item item = Configuration.Instance.GetItem(fqid);
                // IDs that still do not resolve to an item are left out of the display.
                if (item != null)
                {
                    listBoxCameras.Add(new ListBoxCamera(item.Name, fqid));
                }
            });
        }

        public void RemoveCamera()
        {
            // The selection is copied first, because removing items from the bound list changes
            // SelectedItems while it is being enumerated.
            List<ListBoxCamera> itemsToRemove = cameraListBox.SelectedItems.Cast<ListBoxCamera>().ToList();
            itemsToRemove.ForEach(selectedCamera =>
            {
                listBoxCameras.Remove(selectedCamera);
                activeAudioGroup.CameraList.Remove(selectedCamera.CameraFqid);
            });
        }

        public void SetAudioGroup(AudioGroup audioGroupIn)
        {
            this.activeAudioGroup = audioGroupIn;
        }

        private void CameraListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, so subscribers get false in that
                // case.
                SelectionChanged?.Invoke(cameraListBox.SelectedIndex != -1, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                // Enables every menu item when at least one camera is selected.
                if (cameraListBox.SelectedItems.Count > 0)
                {
                    List<ToolStripItem> items = cameraContextMenu.Items.Cast<ToolStripItem>().ToList();
                    items.ForEach(toolstrip => toolstrip.Enabled = true);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }

        }
        /// <summary>
        /// Builds the chain of groups from root upward by following each group's Parent folder
        /// through FolderToAudioGroupMap. Example: if root's Parent maps to G0 and G0's Parent is
        /// not in the map, the result is [root, G0].
        /// </summary>
        private List<AudioGroup> GetAllParentAudioGroups(AudioGroup root, AudioConfiguration audioConfiguration)
        {
            List<AudioGroup> parents = new List<AudioGroup>
            {
                root
            };

            return GetAllParentAudioGroups(root, parents, audioConfiguration);

        }
        private List<AudioGroup> GetAllParentAudioGroups(AudioGroup root, List<AudioGroup> parents, AudioConfiguration audioConfiguration)
        {
            // The walk stops at the first group whose Parent folder has no mapped group.
            if (audioConfiguration.FolderToAudioGroupMap.ContainsKey(root.Parent))
            {
                var parent = audioConfiguration.FolderToAudioGroupMap[root.Parent];
                parents.Add(parent);
                // Each step hands a fresh copy of the list to the next call; the final list holds
                // root first, then each ancestor in order.
                return GetAllParentAudioGroups(parent, new List<AudioGroup>(parents), audioConfiguration);
            }
            else
            {
                return parents;
            }
        }
        private void RemoveCamerasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same removal as RemoveCamera, wrapped so a failure is tracked instead of
                // escaping the menu event.
                List<ListBoxCamera> itemsToRemove = cameraListBox.SelectedItems.Cast<ListBoxCamera>().ToList();
                itemsToRemove.ForEach(selectedCamera =>
                {
                    listBoxCameras.Remove(selectedCamera);
                    activeAudioGroup.CameraList.Remove(selectedCamera.CameraFqid);
                });
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }


        /// <summary>
        /// Removes camera IDs that Configuration.Instance no longer resolves. For a zone, each such
        /// ID is taken out of every zone in its ancestor chain whose IdGuid equals the zone's. For
        /// any other group, it is taken out of the group mapped under the group's own object ID.
        /// </summary>
        private void RemoveDeletedCameras(AudioConfiguration audioConfiguration, AudioGroup audioGroupToFix)
        {
            // Iterates over a copy because the loop body removes entries from the group's camera
            // lists.
            List<FQID> items = new List<FQID>(audioGroupToFix.CameraList);
            items.ForEach(fqid =>
            {
                Item item = Configuration.Instance.GetItem(fqid);
                if (item == null)
                {
                    if (audioGroupToFix is Zone zone)
                    {
                        List<AudioGroup> parents = GetAllParentAudioGroups(
                            audioConfiguration.FolderToAudioGroupMap[zone.Parent],
                            audioConfiguration);

                        foreach (AudioGroup parent in parents)
                        {
                            foreach (Zone parentZone in parent.ZoneList)
                            {
                                if (parentZone.IdGuid == zone.IdGuid)
                                { 
                                    parentZone.CameraList.Remove(fqid);
                                }
                            }
                        }
                    }
                    else
                    { 
                        audioConfiguration.FolderToAudioGroupMap[audioGroupToFix.Id.ObjectId].CameraList.Remove(fqid);
                    }
                }
            });
        }

        private void CameraListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list is empty, and there is nothing to draw.
            if (e.Index < 0) { return; }
            e.DrawBackground();

            Graphics g = e.Graphics;

            TextFormatFlags flags =
                        TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping |
                            TextFormatFlags.LeftAndRightPadding;

            // A selected row is filled with DraraDex.Blue4 and drawn with white text; other rows
            // use the normal back and fore colours.
            Brush brush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ?
                            new SolidBrush(DraraDex.Blue4) :
                            new SolidBrush(e.BackColor);

            g.FillRectangle(brush, e.Bounds);

            TextRenderer.DrawText(e.Graphics, this.cameraListBox.GetItemText(this.cameraListBox.Items[e.Index]), this.Font, e.Bounds,
                    ((e.State & (DrawItemState.Selected)) == DrawItemState.Selected) ?
                    Color.White : this.ForeColor, flags);

            e.DrawFocusRectangle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// DisplayMember and ValueMember name the ListBoxCamera properties. OwnerDrawFixed sends
        /// all painting to CameraListBox_DrawItem, and MultiExtended allows shift and ctrl
        /// multi-selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraListBoxControl));
            this.cameraListBox = new ListBox();
            this.cameraContextMenu = new ContextMenuStrip(this.components);
            this.removeCamerasToolStripMenuItem = new ToolStripMenuItem();
            this.cameraContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // cameraListBox
            // 
            this.cameraListBox.BackColor = SystemColors.Window;
            this.cameraListBox.BorderStyle = BorderStyle.None;
            this.cameraListBox.ContextMenuStrip = this.cameraContextMenu;
            this.cameraListBox.DisplayMember = "Name";
            resources.ApplyResources(this.cameraListBox, "cameraListBox");
            this.cameraListBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.cameraListBox.FormattingEnabled = true;
            this.cameraListBox.Name = "cameraListBox";
            this.cameraListBox.SelectionMode = SelectionMode.MultiExtended;
            this.cameraListBox.ValueMember = "CameraFqid";
            this.cameraListBox.DrawItem += new DrawItemEventHandler(this.CameraListBox_DrawItem);
            this.cameraListBox.SelectedValueChanged += new EventHandler(this.CameraListBox_SelectedValueChanged);
            // 
            // cameraContextMenu
            // 
            this.cameraContextMenu.Items.AddRange(new ToolStripItem[] { this.removeCamerasToolStripMenuItem });
            this.cameraContextMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cameraContextMenu, "cameraContextMenu");
            this.cameraContextMenu.Opening += new CancelEventHandler(this.ContextMenuStrip1_Opening);
            // 
            // removeCamerasToolStripMenuItem
            // 
            resources.ApplyResources(this.removeCamerasToolStripMenuItem, "removeCamerasToolStripMenuItem");
            this.removeCamerasToolStripMenuItem.Name = "removeCamerasToolStripMenuItem";
            this.removeCamerasToolStripMenuItem.Click += new EventHandler(this.RemoveCamerasToolStripMenuItem_Click);
            // 
            // CameraListBoxControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.cameraListBox);
            this.Name = "CameraListBoxControl";
            this.cameraContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Immutable pair of display name and camera ID that is bound into the list; ToString returns
    /// the name for item text.
    /// </summary>
    internal class ListBoxCamera
    {
        public ListBoxCamera(String name, FQID cameraFqid)
        {
            this.Name = name;
            this.CameraFqid = cameraFqid;
        }

        public string Name { get; }
        public FQID CameraFqid { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
