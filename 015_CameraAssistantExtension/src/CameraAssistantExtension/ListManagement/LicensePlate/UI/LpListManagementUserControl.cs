/*
 * Edits the licence plate lists held by the list service and sends them to the cameras. Picking an
 * item in the list box sets currentList through ShowList. ShowList fills the name, the camera link
 * and the grid, and ShowElements fills the grid with the current list's plates that match the open
 * tab and the search text. Grid rows are the list's own element objects, so edits, new rows and
 * deletions change currentList directly, and nothing reaches the service until Save. Saving stores
 * the list as unsynchronized, reloads every list and starts a synchronization, whose outcome sets
 * the status link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.ListManagement.LicensePlate.Services;
using CameraAssistantExtension.ListManagement.UI;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls;
using VideoOS.Platform;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI
{
    /// <summary>
    /// Edits the licence plate lists kept in the VMS: their name, their cameras and their plates per
    /// list type. Saving a list marks it for synchronizing and pushes all lists that are not
    /// synchronized yet to their cameras' plate-list application.
    /// </summary>
    [Localizable(false)]
    internal class LpListManagementUserControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Null when its constructor threw. RefreshLists then returns at once, and ShowFatalError
        /// has disabled the layout.
        /// </summary>
        private readonly AlpvListService listService;
        /// <summary>
        /// Holds the open tab's list type and the search text. ShowElements, Import, Export and new
        /// grid rows all take their list type from it, so it starts on Allow to match the first
        /// tab.
        /// </summary>
        private readonly LicensePlateFilter filter = new LicensePlateFilter { ListType = LicensePlateListType.Allow };
        /// <summary>
        /// The grid's data source: the elements of currentList that pass the filter, as the same
        /// objects, plus possibly one empty row added by ShowElements.
        /// </summary>
        private readonly BindingList<LicensePlateElement> shownElements = new BindingList<LicensePlateElement>();
        private readonly DataGridViewHelper gridHelper = new DataGridViewHelper();
        private readonly ToolTip toolTip = new ToolTip();
        private List<LicensePlateList> lists = new List<LicensePlateList>();
        /// <summary>
        /// The list being edited, or null when none is selected. Its name is copied from the name
        /// box only on save or after picking cameras.
        /// </summary>
        private LicensePlateList currentList;
        /// <summary>
        /// Kept from the last synchronization, so every UpdateSyncStatus call, including those from
        /// RefreshLists, names the failing cameras in the tooltip.
        /// </summary>
        private List<LpDeviceState> failedDeviceStates = new List<LpDeviceState>();
        /// <summary>
        /// Replaced on each synchronization. Cancelling the old source hands a run still in
        /// progress a cancelled token.
        /// </summary>
        private CancellationTokenSource syncCancellation = new CancellationTokenSource();
        private ExtendedTheme theme = ExtendedTheme.Light;
        /// <summary>
        /// True while RefreshLists refills the list box, so the SelectedIndexChanged handler does
        /// not call ShowList while the items are being cleared and re-added.
        /// </summary>
        private bool filling;

        #region Designer

        private TableLayoutPanel mainLayout;
        private ListBox listBox;
        private FlowLayoutPanel listButtons;
        private Button newListButton;
        private Button deleteListButton;
        private TableLayoutPanel editLayout;
        private TextBox nameBox;
        private LinkLabel devicesLink;
        private TabButtonBar tabButtonBar;
        private TextBox searchBox;
        private DataGridView grid;
        private FlowLayoutPanel editButtons;
        private Button importButton;
        private Button exportButton;
        private Button saveButton;
        private LinkLabel statusLink;

        #endregion

        public LpListManagementUserControl()
        {
            InitializeComponent();

            tabButtonBar.SetTabs(new List<TabButton>
            {
                new TabButton { Text = ResourcesCommon.LpListTypeDescriptionAllow, Data = LicensePlateListType.Allow },
                new TabButton { Text = ResourcesCommon.LpListTypeDescriptionBlock, Data = LicensePlateListType.Block },
                new TabButton { Text = ResourcesCommon.LpListTypeDescriptionCustom, Data = LicensePlateListType.Custom }
            });

            try
            {
                listService = new AlpvListService();
                RefreshLists();
            }
            catch (Exception e) when (e is IncompatibleLibraryVersionException || e is MilestoneItemStoreServiceException)
            {
                Log.Error("The licence plate lists could not be read.", e);
                ShowFatalError(e.Message);
            }

            ApplyTheme(theme);
        }

        /// <summary>
        /// Selects the list with the id and shows the plates of the list type.
        /// </summary>
        public void SelectList(Guid id, LicensePlateListType listType = LicensePlateListType.Allow)
        {
            // When the id is not found, the previous list stays selected but the grid still
            // switches to the given list type.
            tabButtonBar.SelectedData = listType;
            filter.ListType = listType;
            var list = lists.FirstOrDefault(l => l.Id == id);
            if (list != null)
            {
                listBox.SelectedItem = list;
            }
            ShowElements();
        }

        /// <summary>
        /// Reads the lists again from the VMS; the selected list stays selected when it still exists.
        /// </summary>
        public void RefreshLists()
        {
            if (listService == null)
            {
                return;
            }

            // The id is read before the reload, because afterwards the lists are new objects and
            // currentList is matched only by id.
            var selectedId = currentList?.Id;
            listService.RefreshCache();
            lists = listService.GetLists(true).Select(l => new LicensePlateList(l)).ToList();

            filling = true;
            listBox.Items.Clear();
            listBox.Items.AddRange(lists.Cast<object>().ToArray());
            filling = false;

            // Example: with lists A, B and C and B selected before, B is selected again; if B was
            // deleted, A is selected. With no lists, ShowList(null) empties and disables the
            // editor.
            var select = lists.FirstOrDefault(l => l.Id == selectedId) ?? lists.FirstOrDefault();
            if (select != null)
            {
                listBox.SelectedItem = select;
            }
            else
            {
                ShowList(null);
            }

            // The status reads waiting when any list has IsSynchronized false. With no lists, All
            // returns true and the status reads synchronized.
            UpdateSyncStatus(lists.All(l => l.IsSynchronized) ? SyncStatus.Synchronized : SyncStatus.WaitingForSync);
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme as ExtendedTheme ?? ExtendedTheme.Light;
            BackColor = this.theme.BackColor;
            ForeColor = this.theme.ForeColor;
            listBox.BackColor = this.theme.BackColor;
            listBox.ForeColor = this.theme.ForeColor;
            devicesLink.LinkColor = this.theme.LinkColor;
            devicesLink.ActiveLinkColor = this.theme.ActiveLinkColor;
            statusLink.LinkColor = this.theme.LinkColor;
            statusLink.ActiveLinkColor = this.theme.ActiveLinkColor;
            tabButtonBar.ApplyTheme(this.theme);
            gridHelper.ApplyStyles(ref grid, this.theme, false);
        }

        /// <summary>
        /// Saves the selected list with the edits made and synchronizes the lists to their cameras.
        /// </summary>
        public async Task SaveAndSynchronizeAsync()
        {
            if (currentList == null)
            {
                return;
            }

            // The name box is not bound to the list, so the typed name is copied in here. Element
            // edits are already in currentList through the grid.
            currentList.Name = nameBox.Text;
            currentList.IsSynchronized = false;
            listService.SaveList(currentList);
            // The reload selects the stored copy with the same id, so the editor shows what was
            // saved.
            RefreshLists();
            await SynchronizeAsync();
        }

        private void ShowList(LicensePlateList list)
        {
            currentList = list;
            editLayout.Enabled = list != null;
            deleteListButton.Enabled = list != null;
            nameBox.Text = list?.Name ?? string.Empty;
            devicesLink.Text = string.Format("Cameras: {0}", list?.Devices.Count ?? 0);
            // Cameras the configuration no longer knows are named with the not-found text instead
            // of being left out.
            toolTip.SetToolTip(devicesLink, string.Join(Environment.NewLine, (list?.Devices ?? new List<FQID>()).Select(d => Configuration.Instance.GetItem(d)?.Name ?? Properties.Resources.LpDeviceNotFound)));
            ShowElements();
        }

        private void ShowElements()
        {
            filter.SearchString = searchBox.Text;
            // The new row is taken away while the rows are replaced: under Mono a grid reset with its new
            // row current adds a row the list doesn't have and ends the program.
            grid.AllowUserToAddRows = false;
            // Change events are held back while the rows are replaced, and the single reset
            // afterwards rebinds the grid once rather than once per element.
            shownElements.RaiseListChangedEvents = false;
            shownElements.Clear();
            foreach (var element in currentList?.Elements.Where(filter.IsMatch) ?? Enumerable.Empty<LicensePlateElement>())
            {
                shownElements.Add(element);
            }
            shownElements.RaiseListChangedEvents = true;
            shownElements.ResetBindings();
            grid.AllowUserToAddRows = true;
            // Under Mono a grid that had begun a new row shows none after the reset: an empty row stands in
            // for it, and joins the list like a new row once it is given a value.
            if (grid.IsHandleCreated && grid.Rows.Count == shownElements.Count)
            {
                shownElements.Add(new LicensePlateElement { ListType = filter.ListType });
            }
        }

        private async Task SynchronizeAsync()
        {
            // The earlier run's token is cancelled before the new source is made, so two quick
            // clicks leave only the latest run with a live token.
            syncCancellation.Cancel();
            syncCancellation = new CancellationTokenSource();
            UpdateSyncStatus(SyncStatus.Synchronizing);
            try
            {
                var states = await listService.SynchronizeAllAsync(syncCancellation.Token);
                failedDeviceStates = states.OfType<LpDeviceState>().Where(s => !s.Success).ToList();
                // The lists are read again so their IsSynchronized flags match the run.
                // RefreshLists sets a status of its own, which the next line overwrites.
                RefreshLists();
                UpdateSyncStatus(failedDeviceStates.Any() ? SyncStatus.Error : SyncStatus.Synchronized);
            }
            catch (Exception e)
            {
                Log.Error("The licence plate lists could not be synchronized.", e);
                UpdateSyncStatus(SyncStatus.FatalError);
            }
        }

        private void UpdateSyncStatus(SyncStatus status)
        {
            statusLink.Text = LpStatusMessageProvider.GetSyncStatusText(status);
            statusLink.LinkArea = LpStatusMessageProvider.GetSyncStatusLinkArea(status);
            toolTip.SetToolTip(statusLink, LpStatusMessageProvider.GetSyncStatusToolTip(status, failedDeviceStates));
        }

        private async Task PickDevicesAsync()
        {
            // Cameras the configuration no longer returns are left out of the preselection.
            var selected = currentList.Devices.Select(d => Configuration.Instance.GetItem(d)).Where(i => i != null).ToList();
            using (var picker = new DevicePickerForm(Properties.Resources.LpListsNode, new List<Guid> { Kind.Camera }, true, true, string.Empty, false)
            {
                SelectedItems = selected,
                StartPosition = FormStartPosition.CenterParent
            })
            {
                if (picker.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var devices = picker.SelectedFqids;
                // Only newly added cameras are checked. Example: with cameras A and B before and B
                // and C picked, only C is checked.
                var added = devices.Where(d => !currentList.Devices.Contains(d)).ToList();
                if (added.Any())
                {
                    // A camera without the application, one the driver can't reach or one that
                    // already holds plates (which the lists will replace) is confirmed first.
                    var states = (await listService.GetDeviceStatesAsync(added)).OfType<LpDeviceState>().ToList();
                    if (states.Any(s => !s.Success || s.ApiStatus == ApiStatus.HasPlates)
                        && MessageBox.Show(this, LpStatusMessageProvider.GetDeviceCheckStatusMessage(states), Properties.Resources.LpListsNode, MessageBoxButtons.OKCancel) != DialogResult.OK)
                    {
                        return;
                    }
                }

                // ShowList shows the list's name: the name typed so far goes with the list.
                currentList.Name = nameBox.Text;
                // The new camera set is kept only in memory; it reaches the service and the
                // cameras on Save.
                currentList.Devices = devices;
                ShowList(currentList);
            }
        }

        private void Import()
        {
            using (var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // Imported plates take the open tab's list type, whatever list type the import
                    // gave them.
                    foreach (var element in listService.ImportElements(File.ReadAllText(dialog.FileName)))
                    {
                        element.ListType = filter.ListType;
                        // A plate whose type matches and that Equals one already in the list is
                        // skipped, so importing the same file twice adds nothing the second time.
                        if (!currentList.Elements.Any(e => e.ListType == element.ListType && e.Equals(element)))
                        {
                            currentList.Elements.Add(element);
                        }
                    }
                    ShowElements();
                }
                catch (Exception e) when (e is LicensePlateImportExportException || e is IOException)
                {
                    MessageBox.Show(this, e.Message, Properties.Resources.LpListsNode);
                }
            }
        }

        private void Export()
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = currentList.Name + ".csv" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Every plate of the open tab's list type is written, including those the
                    // search hides.
                    File.WriteAllText(dialog.FileName, listService.ExportElement(currentList.Elements.Where(e => e.ListType == filter.ListType).ToList()));
                }
            }
        }

        private async Task DeleteListAsync()
        {
            if (MessageBox.Show(this, currentList.Name, Properties.Resources.LpListsNode, MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }

            listService.DeleteList(currentList);
            // currentList is cleared before the reload, so the deleted list's id is not looked up
            // and the first remaining list is selected.
            currentList = null;
            RefreshLists();
            await SynchronizeAsync();
        }

        private void NewList()
        {
            // The new list exists only locally until Save. Any refresh before then drops it,
            // including one from saving or deleting another list or from a click on the status
            // link.
            var list = new LicensePlateList { Id = Guid.NewGuid(), Name = "New list" };
            lists.Add(list);
            listBox.Items.Add(list);
            listBox.SelectedItem = list;
            nameBox.Focus();
        }

        private void ShowFatalError(string message)
        {
            mainLayout.Enabled = false;
            statusLink.Text = Properties.Resources.SyncStatusFatalError + " " + message;
            statusLink.LinkArea = new LinkArea(0, 0);
        }

        private void Run(Func<Task> action, string description)
        {
            // The action is not awaited, so the click handler returns at once. The continuation
            // runs on the UI context and only reports a fault to the tracker.
            action().ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    Tracker.Instance.TrackException(t.Exception.GetBaseException(), description, null, null);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                syncCancellation.Cancel();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. A grid row joins currentList's elements with
        /// its first changed value, a deleted row leaves them, and a click on the active icon flips
        /// Active; each of these changes stamps LastChanged in UTC. After every binding, the
        /// last-changed and icon columns are made read-only and the Selected column is hidden.
        /// AddingNew gives each new row the open tab's list type.
        /// </summary>
        private void InitializeComponent()
        {
            mainLayout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            listBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(LicensePlateList.Name), IntegralHeight = false, BorderStyle = BorderStyle.None };
            listButtons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            newListButton = new Button { Text = "New list", AutoSize = true };
            deleteListButton = new Button { Text = "Delete list", AutoSize = true };
            editLayout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 6 };
            nameBox = new TextBox { Dock = DockStyle.Fill };
            devicesLink = new LinkLabel { AutoSize = true };
            tabButtonBar = new TabButtonBar { Dock = DockStyle.Fill };
            searchBox = new TextBox { Dock = DockStyle.Fill };
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = true,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            editButtons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            importButton = new Button { Text = "Import", AutoSize = true };
            exportButton = new Button { Text = "Export", AutoSize = true };
            saveButton = new Button { Text = "Save", AutoSize = true };
            statusLink = new LinkLabel { AutoSize = true, Dock = DockStyle.Fill };

            SuspendLayout();
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            listButtons.Controls.AddRange(new Control[] { newListButton, deleteListButton });
            var listPanel = new Panel { Dock = DockStyle.Fill };
            listPanel.Controls.Add(listBox);
            listPanel.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 35, Controls = { listButtons } });
            mainLayout.Controls.Add(listPanel, 0, 0);
            mainLayout.Controls.Add(editLayout, 1, 0);
            mainLayout.Controls.Add(statusLink, 0, 1);
            mainLayout.SetColumnSpan(statusLink, 2);

            editLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            editLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            editLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            editLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            editLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            editLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            editButtons.Controls.AddRange(new Control[] { saveButton, importButton, exportButton });
            editLayout.Controls.Add(nameBox, 0, 0);
            editLayout.Controls.Add(devicesLink, 0, 1);
            editLayout.Controls.Add(tabButtonBar, 0, 2);
            editLayout.Controls.Add(searchBox, 0, 3);
            editLayout.Controls.Add(grid, 0, 4);
            editLayout.Controls.Add(editButtons, 0, 5);

            grid.DataSource = shownElements;
            Controls.Add(mainLayout);
            Name = "LpListManagementUserControl";
            Size = new Size(900, 600);
            ResumeLayout(false);

            listBox.SelectedIndexChanged += (o, e) =>
            {
                if (!filling)
                {
                    ShowList(listBox.SelectedItem as LicensePlateList);
                }
            };
            tabButtonBar.SelectedChanged += (o, e) =>
            {
                filter.ListType = (LicensePlateListType)tabButtonBar.SelectedData;
                ShowElements();
            };
            searchBox.TextChanged += (o, e) => ShowElements();
            shownElements.AddingNew += (o, e) =>
            {
                e.NewObject = new LicensePlateElement { ListType = filter.ListType };
            };
            grid.CellValueChanged += (o, e) =>
            {
                if (e.RowIndex >= 0 && e.RowIndex < shownElements.Count)
                {
                    shownElements[e.RowIndex].LastChanged = DateTime.UtcNow;
                    // A new row joins the list with its first value, so a new row left empty leaves nothing.
                    if (!currentList.Elements.Any(el => el.Id == shownElements[e.RowIndex].Id))
                    {
                        currentList.Elements.Add(shownElements[e.RowIndex]);
                    }
                }
            };
            grid.UserDeletingRow += (o, e) =>
            {
                if (e.Row.DataBoundItem is LicensePlateElement element)
                {
                    currentList.Elements.Remove(element);
                }
            };
            grid.DataBindingComplete += (o, e) =>
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    column.ReadOnly = column.DataPropertyName == nameof(LicensePlateElement.LastChangedLocalTime)
                                      || column.DataPropertyName == nameof(LicensePlateElement.ActiveIcon);
                    column.Visible = column.DataPropertyName != nameof(LicensePlateElement.Selected);
                }
            };
            grid.CellPainting += (o, e) =>
            {
                // Under Mono the grid makes a text column for the active icon, which would show the image's
                // type name: the icon is drawn.
                if (e.RowIndex >= 0 && e.Value is Image icon)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
                    e.Graphics.DrawImage(icon, e.CellBounds.X + (e.CellBounds.Width - icon.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - icon.Height) / 2);
                    e.Handled = true;
                }
            };
            grid.CellContentClick += (o, e) =>
            {
                // The active icon toggles whether the plate is sent to the cameras.
                if (e.RowIndex >= 0 && e.RowIndex < shownElements.Count && grid.Columns[e.ColumnIndex].DataPropertyName == nameof(LicensePlateElement.ActiveIcon))
                {
                    shownElements[e.RowIndex].Active = !shownElements[e.RowIndex].Active;
                    shownElements[e.RowIndex].LastChanged = DateTime.UtcNow;
                    grid.InvalidateRow(e.RowIndex);
                }
            };
            newListButton.Click += (o, e) => NewList();
            deleteListButton.Click += (o, e) => Run(DeleteListAsync, "Delete licence plate list");
            devicesLink.LinkClicked += (o, e) => Run(PickDevicesAsync, "Pick licence plate list cameras");
            importButton.Click += (o, e) => Import();
            exportButton.Click += (o, e) => Export();
            saveButton.Click += (o, e) => Run(SaveAndSynchronizeAsync, "Save licence plate list");
            statusLink.LinkClicked += (o, e) => Run(SynchronizeAsync, "Synchronize licence plate lists");
        }
    }
}
