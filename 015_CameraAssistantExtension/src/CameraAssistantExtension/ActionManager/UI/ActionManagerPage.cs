/*
 * Shows and edits the stored action presets for one action type. The list on the left feeds the
 * edit form on the right. The constructor fills the list from the library, which can unlock the
 * page, and then wires the list and form events to the select, add, delete and save handlers.
 * Saves and deletes go through the library service and raise LibraryUpdated so the host can react.
 * While Locked is true, saves and deletes show a dialog and change nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;

using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.ActionManager.UI
{
	/// <summary>
	/// Page for managing action presets.
	/// </summary>
	public class ActionManagerPage : UserControl
	{
		private readonly ActionType actionType;

		private readonly IActionPresetLibraryService libraryService = new ActionPresetLibraryService(false);

		private bool locked;

		#region Designer

		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel1;
		private Label title;
		private Label description;
		private TableLayoutPanel tableLayoutPanel2;
		private ActionForm actionForm;
		private ActionListControl actionListControl;
		private IContainer components = null;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionManagerPage"/> class.
		/// </summary>
		/// <param name="actionType"> Type of the action.</param>
		/// <param name="locked"> Determines if the page is locked.</param>
		public ActionManagerPage(ActionType actionType, bool locked = true)
		{
			InitializeComponent();

			// Must come after InitializeComponent, because the Locked setter writes to actionForm,
			// which is null until then.
			Locked = locked;

			this.actionType = actionType;

			description.ForeColor = DraraDex.Grey9;
			title.ForeColor = DraraDex.Grey9;

			Dock = DockStyle.Fill;

			try
			{
                // Loading the list can set Locked to false when the library already holds presets
                // of this type. That overrides the constructor argument.
                UpdateActionPresetList();

				actionForm.ActionType = actionType;
				ActionTypeDefinition type = ActionTypeDefinitionRepository.List.FirstOrDefault(a => a.Type == actionType);
				description.Text = type?.Description ?? string.Empty;
				// A type missing from the repository leaves the description empty, and its null
				// name formats as an empty string.
				title.Text = string.Format(Resources.ActionPresetListCaption, type?.Name);

				actionListControl.ActionType = actionType;
				actionListControl.SelectAction += (o, e) => SelectPreset((o as ActionListItem)?.ActionPreset);
				actionListControl.DeleteAction += (o, e) => DeletePreset((o as ActionListItem)?.ActionPreset);
				actionListControl.AddAction += (o, e) => AddAction();

				actionForm.SaveAction += SaveForm;
				actionForm.FormClosed += FormClosed;
			}
			catch (IncompatibleLibraryVersionException)
			{
				// If an incompatible library version is reported, the remaining wiring is skipped
				// and both list and form are hidden.
				ShowIncompatibleVersion();
			}
		}

		/// <summary>
		/// Occurs when the action preset library has been updated.
		/// </summary>
		public event EventHandler LibraryUpdated;

		/// <summary>
		/// Gets or sets a value indicating whether the page is locked.
		/// </summary>
		public bool Locked
		{
			get => locked;
			set
			{
				locked = value;
				// The form gets the same flag.
				actionForm.Locked = locked;
			}
		}

		private void AddAction()
		{
			// A new preset keeps an empty Id until it is saved. DeletePreset uses that to tell
			// unsaved entries apart.
			ActionPreset actionPreset = new ActionPreset { Name = Resources.ActionPresetDefaultName, ActionType = actionType };
			SelectPreset(actionPreset);
		}

		private void FormClosed(object sender, EventArgs e)
		{
			try
			{
				actionListControl.ClearSelection();
			}
			catch (Exception exception)
			{
				// Exceptions are tracked rather than rethrown, so closing the form never throws
				// into the caller.
				Tracker.Instance.TrackException(exception);
			}
		}

		private void SelectPreset(ActionPreset actionPreset)
		{
			actionForm.ActionPreset = actionPreset;
			actionListControl.SelectActionInList(actionPreset);
		}

		private void DeletePreset(ActionPreset actionPreset)
		{
			if (Locked)
			{
				new InfoDisplay(Resources.ActionPresetDeleteError).ShowDialog();
				return;
			}

			// The index is taken before deletion so the entry that moves into the deleted slot can
			// be selected. For example, with A, B, C and B selected at index 1, deleting B selects
			// index 1, now C.
			int i = actionListControl.GetListIndex(actionPreset);
			ActionListItem selectedItem = actionListControl.SelectedItem;
			bool isSelectionDeleted = selectedItem?.ActionPreset?.Id == actionPreset.Id;

			if (actionPreset.Id != Guid.Empty)
			{
				libraryService.DeleteActionPreset(actionPreset);
				UpdateActionPresetList();
				LibraryUpdated?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				// An unsaved preset was never stored, so only its list entry is removed and no
				// update event is raised.
				actionListControl.ClearUnsavedControl();
			}

			if (actionForm.Visible)
			{
				// An empty list gets a fresh default preset. If another item was selected, that
				// selection is restored.
				if (actionListControl.ItemCount == 0)
					AddAction();
				else if (isSelectionDeleted)
					actionListControl.SelectItem(i);
				else
					actionListControl.SelectedItem = selectedItem;

				actionForm.ActionPreset = actionListControl.SelectedItem?.ActionPreset;
			}
		}

		private void SaveForm(object sender = null, EventArgs e = null)
		{
			if (Locked)
			{
				new InfoDisplay(Resources.ActionPresetSaveError).ShowDialog();
				return;
			}

			ActionPreset actionPreset = actionForm.ActionPreset;
			libraryService.SaveActionPreset(actionPreset);
			LibraryUpdated?.Invoke(this, EventArgs.Empty);

			// The selected list entry is refreshed from the saved preset.
			actionListControl.UpdateSelectedItem(actionPreset);
		}

		private void ShowIncompatibleVersion()
		{
			actionForm.Visible = false;
			actionListControl.Visible = false;
			new InfoDisplay(Resources.ActionPresetLoadError).ShowDialog();
		}

		private void UpdateActionPresetList()
		{
			try
			{
                // Only presets of this page's type are shown, sorted by name.
                List<ActionPreset> actionPresets = libraryService.GetActionPresets()
						.Where(a => a.ActionType == actionType)
						.OrderBy(a => a.Name)
						.ToList();
				actionListControl.UpdateList(actionPresets);

				if (actionPresets.Any())
				{
					// The page is never locked here, only unlocked.
					Locked = false;
				}
			}
			catch (MilestoneItemStoreServiceException ex)
			{
				Log.Error("Error when connecting to the action preset database.", ex);
				// If the store is unreachable, the list is hidden and the form stays as it is.
				actionListControl.Visible = false;
				new InfoDisplay(Resources.ActionPresetDatabaseError).ShowDialog();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"> True if managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out three columns: the title, description and list on the left, a spacer panel in
		/// the middle and the edit form on the right.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionManagerPage));
			panel1 = new Panel();
			tableLayoutPanel1 = new TableLayoutPanel();
			title = new Label();
			description = new Label();
			actionListControl = new ActionListControl();
			tableLayoutPanel2 = new TableLayoutPanel();
			actionForm = new ActionForm();
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.BackColor = SystemColors.Control;
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.BackColor = Color.White;
			tableLayoutPanel1.Controls.Add(title, 0, 0);
			tableLayoutPanel1.Controls.Add(description, 0, 1);
			tableLayoutPanel1.Controls.Add(actionListControl, 0, 3);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// title
			// 
			resources.ApplyResources(title, "title");
			title.Name = "title";
			// 
			// description
			// 
			resources.ApplyResources(description, "description");
			description.Name = "description";
			// 
			// actionListControl
			// 
			actionListControl.ActionType = default(ActionType);
			resources.ApplyResources(actionListControl, "actionListControl");
			actionListControl.BackColor = Color.White;
			actionListControl.Name = "actionListControl";
			actionListControl.SelectedItem = null;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
			tableLayoutPanel2.BackColor = Color.White;
			tableLayoutPanel2.Controls.Add(tableLayoutPanel1, 0, 0);
			tableLayoutPanel2.Controls.Add(panel1, 1, 0);
			tableLayoutPanel2.Controls.Add(actionForm, 2, 0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// actionForm
			// 
			actionForm.ActionType = ActionType.OnScreenControl;
			actionForm.BackColor = Color.White;
			resources.ApplyResources(actionForm, "actionForm");
			actionForm.Name = "actionForm";
			// 
			// ActionManagerPage
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = SystemColors.Control;
			Controls.Add(tableLayoutPanel2);
			Name = "ActionManagerPage";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
